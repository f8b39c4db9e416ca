/*
 * Keeps the breakdowns still to be synchronised for a list view and sends them to the
 * synchronisation service. The constructor fills the collection from the data service and keeps
 * only entries that are not yet synchronised. Both synchronise methods go through one private
 * step, which pushes the list and then marks the matching local rows as synchronised by id.
 * Deletion goes straight to the data service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MELRIREL.ENTITE;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
namespace MELRIREL.VIEWSMODELS
{
    public class PannesViewModel
    {
        /// <summary>
        /// Only the constructor adds to this collection; nothing in this class removes items that
        /// have been synchronised or deleted.
        /// </summary>
        public ObservableCollection<PanneDisplay> pannes { get; private set; }
        public PannesViewModel()
        {
            pannes = new ObservableCollection<PanneDisplay>();
            ChargerElement();
        }

        private void ChargerElement()
        {
            try
            {
                List<PanneDisplay> lst = Globals.serviceDao.GetPannes();
                if (lst != null && lst.Count > 0)
                {
                    lst = lst
                    .Where(e => !e.Synchronise)
                    .ToList();
                    foreach (PanneDisplay item in lst)
                    {
                        pannes.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void SynchroniserPanne()
        {
            try
            {
                List<Panne> lst = Globals.serviceDao.GetPannesASynchroniser();
                // A null or empty list skips the send entirely.
                if (lst != null && lst.Count > 0)
                {
                    SynchroniserListPanne(lst);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public void SynchroniserPanne(PanneDisplay panne)
        {
            try
            {
                // Only the id is set, and the full record to send is loaded from it.
                Panne p = Globals.serviceDao.GetPanne(new PanneDB { id = panne.idDB });
                List<Panne> lst = new List<Panne>();
                lst.Add(p);
                SynchroniserListPanne(lst);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void SynchroniserListPanne(List<Panne> lst)
        {
            try
            {
                Globals.serviceSynchro.SynchroniserPannes(lst);
                // This runs after the send, so local rows are marked only when the send did not
                // throw; each sent item maps back to its local row through idPanneDb.
                List<PanneDB> lstDB = lst
                                     .Select(e => new PanneDB { id = e.idPanneDb })
                                     .ToList();
                Globals.serviceDao.UpdatePanneSynchronise(lstDB);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void SupprimerPanne(PanneDisplay panne)
        {
            try
            {
                PanneDB p = new PanneDB();
                p.id = panne.idDB;
                Globals.serviceDao.DeletePanne(p);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
