/*
 * Drives local database setup and the exchange between Globals.serviceDao and
 * Globals.serviceSynchro. Pull methods fetch configuration, days, absences, excluded days and
 * absence requests and insert them locally; push methods send rows not yet synchronised, then flag
 * them Synchronise. Apart from the ignored delete failure in CreerDataBase, every caught exception
 * is rethrown, so later steps in that method are skipped.
 */
using MELRIREL.ENTITE;
using MELRIREL.ENUMS;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Unite = MELRIREL.ENTITE.Unite;
using Ville = MELRIREL.ENTITE.Ville;

namespace MELRIREL.SERVICES
{
    public class ServiceUtils
    {

        /// <summary>
        /// Deletes then recreates the local database; only a creation failure reaches the caller.
        /// </summary>
        public void CreerDataBase()
        {

            try
            {
                try
                {
                    // A failing delete is swallowed so creation still runs.
                    Globals.serviceDao.SupprimerDataBase();
                }
                catch(Exception)
                {

                }
                Globals.serviceDao.CreerDataBase();
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        /// <summary>
        /// Fetches the configuration, sets both minimum dates, then stores it; if the fetch throws,
        /// neither date changes and nothing is inserted.
        /// </summary>
        public void ChargerConfiguration()
        {
            try
            {
                ConfigurationApp configuration = Globals.serviceSynchro.GetConfiguration();

                // Offsets count from midnight on the first of the current month:
                // NbJoursJourneeRemonte -5 in a non-leap March gives February 24.
                Globals.MinDatehistorique = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddDays(configuration.NbJoursJourneeRemonte);
                Globals.MinDateAbsence = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddDays(configuration.NbJoursMinDateDeclarationAbsence);
                // Runs after both dates are set, so a failing insert still leaves the new dates in
                // Globals.
                Globals.serviceDao.InsererConfiguration(configuration);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Loads worked days, absences and excluded days from the server; any failure in this block
        /// goes to the caller, and the later steps are skipped.
        /// </summary>
        public void RecupererJourneeSollo()
        {
            try
            {

                List<Journee> listJournee = null;
                listJournee = Globals.serviceSynchro.GetJournees();
                // The same day list feeds both inserts, days before absences.
                Globals.serviceDao.InsererJourneeDeSollo(listJournee);
                Globals.serviceDao.InsererAbsenceDeSollo(listJournee);


                // Excluded days are fetched only once both inserts succeed.
                List<JoursExclu> joursExclues = Globals.serviceSynchro.GetJourneesExclues();
                Globals.serviceDao.InsererJourneesExcluesDeSollo(joursExclues);

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
            }
        }

        public void RecupererDemandeAbsenceDeSollo()
        {
            try
            {
                DemandesAbscence listAbscences = null;

                listAbscences = Globals.serviceSynchro.GetDemandesAbscence();
                Globals.serviceDao.InsererDemandeAbsenceDeSollo(listAbscences);

            }
            catch (Exception e)
            {
                throw e;
            }

        }

        public void EnvoyerJourneesAExclure()
        {
            try
            {
                // Only rows with Synchronise false are pending.
                List<JoursExluDB> listJourneesAexclure = Globals.serviceDao.GetListJourneeExclue().Where(e => !e.Synchronise).ToList();
                if (listJourneesAexclure.Count > 0)
                {
                    List<JoursExclu> client = listJourneesAexclure.Select(e => new JoursExclu() { Jours = e.Jours }).ToList();
                    Globals.serviceSynchro.PostJourneesExclues(client);
                    // Copies keep Id and Jours with Synchronise true; if the post throws, this is
                    // not reached and the rows stay pending.
                    List<JoursExluDB> listeUpdate = listJourneesAexclure.Select(e => new JoursExluDB() { Id = e.Id, Jours = e.Jours, Synchronise = true }).ToList();
                    Globals.serviceDao.UpdateJourneesExclues(listeUpdate);

                }
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        public void MettreAJoursLiens()
        {
            try
            {
                List<LienDB> liens = Globals.serviceDao.GetLiensDBASynchroniser();
                if(liens != null && liens.Count > 0)
                {
                    // Only link ids are sent; Url is left unset.
                    List<Lien> liste = liens.Select(e => new Lien() { id = e.Id }).ToList();
                    InfoPortable nouveauPortable = new InfoPortable() { IdPortable = Globals.IdTablette, LiensLu = liste };
                    Globals.serviceSynchro.UpdateLiens(nouveauPortable);

                    // Rows are flagged one by one after UpdateLiens returns; a failing update
                    // leaves the remaining rows unflagged.
                    foreach (LienDB lien in liens)
                    {
                        lien.Synchronise = true;
                        Globals.serviceDao.UpdateLienDB(lien);
                    }
                }
               
            }
            catch (Exception e)
            {
                throw e;
            }
        }

    }
}
