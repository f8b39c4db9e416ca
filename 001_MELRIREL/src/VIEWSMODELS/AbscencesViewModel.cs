/*
 * View model for absence requests and absence days. It loads both lists through
 * Globals.serviceDao, trims them to recent date windows and exposes them as observable
 * collections. It can also delete an unsent request and push requests through
 * Globals.serviceSynchro. Rafraichir fetches data through Globals.serviceUtils and then reloads
 * the lists. A request is only flagged as synchronised in the local store after the remote call
 * returns. The isRunning and isVisible flags are raised only while Synchroniser runs.
 */
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using MELRIREL.VIEWS;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Essentials;

namespace MELRIREL.VIEWSMODELS
{
    public class AbscencesViewModel : INotifyPropertyChanged
    {
        private bool _isvisible=false;
        private bool _isRunning=false;
        private ObservableCollection<AbscenceDB> _Abscences;
        private ObservableCollection<JourneeAbsenceDB> _journeesAbsence;

        public bool isVisible
        {
            get { return _isvisible; }
            set
            {
                _isvisible = value;
                OnPropertychanged("isVisible");
            }
        }

        public bool isRunning
        {
            get { return _isRunning; }
            set
            {
                _isRunning = value;
                OnPropertychanged("isRunning");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<AbscenceDB> Abscences
        {
            get
            {
                return _Abscences;
            }
            set
            {
                _Abscences = value;
                OnPropertychanged("Abscences");
            }
        }
        public ObservableCollection<JourneeAbsenceDB> journeesAbsence
        {
            get
            {
                return _journeesAbsence;
            }
            set
            {
                _journeesAbsence = value;
                OnPropertychanged("journeesAbsence");
            }
        }


        public AbscencesViewModel()
        {
            this.Chargement();
        }

        /// <summary>
        /// Rebuilds both collections from the local store. Any failure is swallowed, which leaves
        /// Abscences null.
        /// </summary>
        public void Chargement()
        {
            var ListAbscences = new List<AbscenceDB>();
            var lstJournees = new List<JourneeAbsenceDB>();

            Abscences = null;
            try
            {
               
                ListAbscences = Globals.serviceDao.GetAbscencesDB();
                // Keeps requests starting no earlier than one month before now, to the exact time,
                // newest first.
                ListAbscences = ListAbscences
                    .Where(e=>e.DateDebut >= DateTime.Now.AddMonths(-1))
                    .OrderByDescending(e=>e.DateDebut)
                    .ToList();




                lstJournees = Globals.serviceDao.GetJourneesAbsence();
                // Whole calendar months are used here: the previous, current and next month.
                // Called in March, the window runs from the first of February to the last day of
                // April. The end is found by taking the first of April, adding one month and
                // subtracting one day.
                DateTime DateReferenceDeb = DateTime.Now.AddMonths(-1).Date;
                DateTime DateReferenceFin = DateTime.Now.AddMonths(1).Date;
                DateReferenceDeb = new DateTime(DateReferenceDeb.Year, DateReferenceDeb.Month, 1);
                DateReferenceFin = new DateTime(DateReferenceFin.Year, DateReferenceFin.Month, 1).AddMonths(1).AddDays(-1);
                // Weekend days are dropped even when they fall inside the window.
                lstJournees = lstJournees
                    .Where(e => e.Date >= DateReferenceDeb && e.Date<=DateReferenceFin && e.Date.DayOfWeek!=System.DayOfWeek.Saturday && e.Date.DayOfWeek != System.DayOfWeek.Sunday)
                    .ToList();

                Abscences = new ObservableCollection<AbscenceDB>(ListAbscences);
                journeesAbsence = null;
                journeesAbsence = new ObservableCollection<JourneeAbsenceDB>(lstJournees);
            }
            catch (Exception ex)
            {

            }
        }

        

        public void Supprimer(AbscenceDB abscence)
        {
            try
            {
                // A request already sent cannot be deleted. The exception carries the message the
                // caller receives.
                if (abscence.EstSynchronise) throw new Exception("Impossible de supprimer, cette demande a été transmises");


                Globals.serviceDao.DeleteAbscenceDB(abscence);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Synchroniser(AbscenceDB abscence)
        {
            // The busy flags are cleared in the finally block, so they drop even when
            // synchronisation fails.
            this.isRunning = true;
            this.isVisible = true;

            try
            {
                List<AbscenceDB> abscences = new List<AbscenceDB>();
                abscences.Add(abscence);

                // The remote call runs first. If it throws, the local flag is never set, and
                // SynchroniserTous will pick the request up again later.
                SynchroniserAbscences(abscences);
                UpdateAbscencesDbSynchronise(abscences);
               
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
               
                this.isRunning = false;
                this.isVisible = false;
            }
        }

        /// <summary>
        /// Sends every request not yet marked as synchronised, in one batch. When there are none it
        /// does nothing. Unlike Synchroniser, it does not touch the busy flags.
        /// </summary>
        public void SynchroniserTous()
        {
            try
            {
                List<AbscenceDB> abscences = null;
                abscences = Globals.serviceDao.GetAbscencesDB();
                if(abscences != null)
                {
                    abscences = abscences
                       .Where(e => e.EstSynchronise == false)
                       .ToList();

                    if(abscences != null && abscences.Count > 0)
                    {
                        SynchroniserAbscences(abscences);
                        UpdateAbscencesDbSynchronise(abscences);
                    }
                        
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void UpdateAbscencesDbSynchronise(List<AbscenceDB> abscences)
        {
            try
            {
               
               // Each record is flagged and saved one at a time. A failure partway leaves the
               // earlier records updated. The original error is replaced by a generic message.
               foreach(AbscenceDB abscence in abscences)
                {
                    abscence.EstSynchronise = true;
                    Globals.serviceDao.UpdateAbscenceDB(abscence);
                }
              

            }
            catch (Exception ex)
            {
                throw new Exception("erreur Update JournéesDB");
            }
        }

        private void SynchroniserAbscences(List<AbscenceDB> abscences)
        {
            try
            {
               Globals.serviceSynchro.SynchroniserAbscences(abscences);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs two retrievals in sequence. If the first throws, the second is skipped.
        /// </summary>
        private void RecupererDemandeAbsenceSollo()
        {
            try
            {
                Globals.serviceUtils.RecupererDemandeAbsenceDeSollo();
                
                Globals.serviceUtils.RecupererJourneeSollo();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Retrieval errors are ignored so that the local reload in Chargement always happens, even
        /// offline.
        /// </summary>
        public void Rafraichir()
        {
            try
            {
                RecupererDemandeAbsenceSollo();
            }
            catch (Exception ex)
            {
                
            }

            this.Chargement();
            
        }

        /// <summary>
        /// Raises PropertyChanged for the named property, if there are any subscribers. Each
        /// property setter passes its own name as a string literal.
        /// </summary>
        private void OnPropertychanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }

    }
}
