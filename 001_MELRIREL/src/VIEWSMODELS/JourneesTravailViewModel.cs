using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MELRIREL.ENTITE;
using MELRIREL.TABLES;
using MELRIREL.UTILS;

namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// Bound state for the work-day list: the stored days, the calendar days still to enter, and
    /// busy flags for sending.
    /// </summary>
    public class JourneesTravailViewModel : BaseViewModel
    {
        private bool _isVisible = false;
        private bool _isRunning = false;
        private int _NbNonSynchronise;
        private int _NbJourASaisir;
        private ObservableCollection<JourneeTravailDB> _journeesTravail;
        private ObservableCollection<JourneeTravailDB> _journeesASaisir;

        public bool isVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; OnPropertyChanged(); }
        }
        public bool isRunning
        {
            get { return _isRunning; }
            set { _isRunning = value; OnPropertyChanged(); }
        }
        public int NbNonSynchronise
        {
            get { return _NbNonSynchronise; }
            set { _NbNonSynchronise = value; OnPropertyChanged(); }
        }
        public int NbJourASaisir
        {
            get { return _NbJourASaisir; }
            set { _NbJourASaisir = value; OnPropertyChanged(); }
        }
        public ObservableCollection<JourneeTravailDB> journeesTravail
        {
            get { return _journeesTravail; }
            set { _journeesTravail = value; OnPropertyChanged(); }
        }
        public ObservableCollection<JourneeTravailDB> journeesASaisir
        {
            get { return _journeesASaisir; }
            set { _journeesASaisir = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Never throws: the entry pages build it before InitializeComponent. A list that cannot be
        /// read stays null.
        /// </summary>
        public JourneesTravailViewModel()
        {
            try
            {
                ChargerJourneesTravail();
            }
            catch (Exception)
            {
            }
            try
            {
                ChargerJourneesASaisir();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Charger les journées saisies et le nombre à synchroniser
        /// </summary>
        private void ChargerJourneesTravail()
        {
            try
            {
                List<JourneeTravailDB> lst = Globals.serviceDao.GetJourneesTravailDB();
                journeesTravail = new ObservableCollection<JourneeTravailDB>(lst);
                NbNonSynchronise = lst.Count(e => !e.EstSynchronise);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Charger les jours à saisir: jours valides du calendrier, de la date minimale de saisie à
        /// aujourd'hui, ni saisis, ni en absence toute la journée, ni exclus.
        /// </summary>
        private void ChargerJourneesASaisir()
        {
            try
            {
                // Same floor as the entry page's MinimumSelectableDate: the later of the hire date
                // and Globals.MinDatehistorique.
                InfoPortable info = Globals.GetInfoPortable();
                DateTime dateMin = info.DateEmbauche >= Globals.MinDatehistorique ? info.DateEmbauche : Globals.MinDatehistorique;
                List<DateTime> joursExclus = Globals.serviceDao.GetListJourneeExclue().Select(e => e.Jours.Date).ToList();

                List<JourneeTravailDB> lst = new List<JourneeTravailDB>();
                foreach (CalendrierJourneeTravailDB calendrier in Globals.serviceDao.GetCalendrierJourneesDB()
                    .Where(e => e.Valide && e.Date.Date >= dateMin.Date && e.Date.Date <= DateTime.Now.Date)
                    .OrderBy(e => e.Date))
                {
                    JourneeTravailDB journee = new JourneeTravailDB { Id = 0, Date = calendrier.Date.Date };
                    // JourneeTravailDejaSaisie is true when the day may still be entered: not
                    // entered yet and not a full-day absence.
                    if (joursExclus.Contains(journee.Date) || !Globals.serviceDao.JourneeTravailDejaSaisie(journee))
                        continue;

                    // Demi-journée d'absence: seule l'autre demi-journée est travaillée
                    JourneeAbsenceDB absence = Globals.serviceDao.GetJourneeAbsence(journee.Date);
                    if (absence != null)
                    {
                        if (absence.Matin)
                            journee.EstTravailMidi = true;
                        else if (absence.ApresMidi)
                            journee.EstTravailMatin = true;
                    }
                    lst.Add(journee);
                }

                journeesASaisir = new ObservableCollection<JourneeTravailDB>(lst);
                NbJourASaisir = lst.Count;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Premier jour à saisir, ou null s'il n'y en a plus. The exclusions are read again at each
        /// call, since the page loops on it while the user refuses Saturdays.
        /// </summary>
        public JourneeTravailDB DeterminerJourACompleter()
        {
            try
            {
                ChargerJourneesASaisir();
                return journeesASaisir.FirstOrDefault();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool EstjoursSamedi(DateTime date)
        {
            return date.DayOfWeek == DayOfWeek.Saturday;
        }

        public void InsererJourExclu(DateTime date)
        {
            try
            {
                Globals.serviceDao.InsererJourneeExclue(new JoursExluDB { Jours = date });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void SupprimerJourneeTravail(JourneeTravailDB journeeTravail)
        {
            try
            {
                Globals.serviceDao.DeleteJourneeTravailDB(journeeTravail);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends every day not yet sent in one batch; nothing is sent when there is none.
        /// UpdateJourneesDbSynchronise marks them afterwards.
        /// </summary>
        public void Synchroniser()
        {
            try
            {
                List<Journee> journees = Globals.serviceDao.GetJourneesTravailNonSynchro();
                if (journees != null && journees.Count > 0)
                    SynchroniserJournees(journees);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Marks as sent the stored days not yet sent.
        /// </summary>
        public void UpdateJourneesDbSynchronise()
        {
            try
            {
                foreach (JourneeTravailDB journeeTravail in Globals.serviceDao.GetJourneesTravailDB().Where(e => !e.EstSynchronise))
                {
                    MarquerSynchronise(journeeTravail);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends one day, then marks it as sent; if sending throws, it stays unsent.
        /// </summary>
        public void SynchroniserUnitaire(JourneeTravailDB journeeTravail)
        {
            try
            {
                List<Journee> journees = new List<Journee>();
                journees.Add(Globals.ConvertirJourneeTravailDBToJourneeTravail(journeeTravail));
                SynchroniserJournees(journees);
                MarquerSynchronise(journeeTravail);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void MarquerSynchronise(JourneeTravailDB journeeTravail)
        {
            journeeTravail.EstSynchronise = true;
            Globals.serviceDao.UpdateJourneeTravailDB(journeeTravail);
        }

        private void SynchroniserJournees(List<Journee> journees)
        {
            // The busy flags are reset in finally, so they clear even when sending fails.
            this.isRunning = true;
            this.isVisible = true;
            try
            {
                Globals.serviceSynchro.SynchroniserSaisieHeures(journees);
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
        /// Replaces the synchronised copies from the company, then reloads the lists even if the
        /// fetch failed, so the view shows whatever is stored.
        /// </summary>
        public void Rafraichir()
        {
            try
            {
                Globals.serviceUtils.RecupererJourneeSollo();
            }
            catch (Exception)
            {
            }
            ChargerJourneesTravail();
            ChargerJourneesASaisir();
        }
    }
}
