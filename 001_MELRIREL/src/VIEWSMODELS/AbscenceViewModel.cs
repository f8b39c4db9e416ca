/*
 * Drives the page for entering or editing one absence request, exposing bindable fields to a
 * Xamarin.Forms page through PropertyChanged. The constructor keeps the stored AbscenceDB record,
 * builds the departure-moment, return-moment and response-mode choice lists from Globals, and
 * reads the device information. ChargerInfo then copies the stored record into the bindable
 * properties. CalculerNombreDeCongePris sets NombreJrsAbscence, which ChargerListeJoursConge,
 * CalculerNombreJoursPose, AfficherBravo and Enregistrer all read, so it must run before them for
 * their results to match the chosen dates. Enregistrer checks the entered state, then inserts or
 * updates the record through Globals.serviceDao and keeps the returned record.
 */
using MELRIREL.ENTITE;
using MELRIREL.ENUMS;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// ViewModel for the Absence page, handling leave request logic and data management.
    /// </summary>
    public class AbscenceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Device information read in the constructor; ChargerInformationSelonModeReponse uses it
        /// to prefill the email or phone and does nothing while it is null.
        /// </summary>
        private InfoPortable InfoPortable;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The record being edited; Id 0 means it is not yet stored, and Enregistrer replaces it
        /// with the record the DAO returns.
        /// </summary>
        private AbscenceDB _abscenceDB;
        /// <summary>
        /// Built once in the constructor from AbscenceDepart and AbscenceRetour and never rebuilt
        /// afterwards.
        /// </summary>
        public ObservableCollection<Choix> momentAbscencesDepart { get; set; }
        public ObservableCollection<Choix> momentAbscencesRetour { get; set; }

        /// <summary>
        /// Gets the minimum selectable date for leave (start date of a synchronised request, otherwise the global minimum date).
        /// </summary>
        public DateTime MinimumSelectableDate
        {
            // Computed on every read and raises no PropertyChanged, so a binding only sees a new
            // value when it reads the property again.
            get
            {
                if (_abscenceDB.EstSynchronise) return _abscenceDB.DateDebut;
                else return Globals.MinDateAbsence;
            }
        }
        public ObservableCollection<Choix> modesReponse { get; set; }
        /// <summary>
        /// Source lists filled by ChargerListe; ChargerInfo looks up stored Ids in them with
        /// First(), so a stored Id missing from a list throws there and is swallowed by
        /// ChargerInfo's catch.
        /// </summary>
        private List<Choix> AbscenceDepart;
        private List<Choix> AbscenceRetour;
        private List<Choix> Reponses;

        /// <summary>
        /// Gets the database model for the absence.
        /// </summary>
        public AbscenceDB abscenceDB
        {
            get { return _abscenceDB; }
        }
        /// <summary>
        /// Read-only passthrough of the stored reason; it raises no change notification, even after
        /// Enregistrer replaces the record.
        /// </summary>
        public string Motif
        {
            get
            {
                return _abscenceDB.Motif;
            }
        }

        private Keyboard _TypeKeyboard;
        public Keyboard TypeKeyboard
        {
            get
            {
                return _TypeKeyboard;
            }
            set
            {
                _TypeKeyboard = value;
                OnPropertychanged("TypeKeyboard");
            }
        }

        private string _MailTelephone;
        public string MailTelephone
        {
            get
            {
                return _MailTelephone;
            }
            set
            {
                _MailTelephone = value;
                OnPropertychanged("MailTelephone");
            }
        }

        private Choix _modeReponse;
        public Choix ModeReponse
        {
            get
            {
                return _modeReponse;
            }
            set
            {
                _modeReponse = value;
                OnPropertychanged("ModeReponse");
            }
        }

        private Choix _momentAbscenceDepart;
        public Choix momentAbscenceDepart
        {
            get
            {
                return _momentAbscenceDepart;
            }
            set
            {
                _momentAbscenceDepart = value;
                OnPropertychanged("momentAbscenceDepart");
            }
        }

        private Choix _momentAbscenceRetour;
        public Choix momentAbscenceRetour
        {
            get
            {
                return _momentAbscenceRetour;
            }
            set
            {
                _momentAbscenceRetour = value;
                OnPropertychanged("momentAbscenceRetour");
            }
        }

        /// <summary>
        /// Bindable lower bound for the end date; no method in this class sets it.
        /// </summary>
        private DateTime _DateMinimumDateFin;
        public DateTime DateMinimumDateFin
        {
            get
            {
                return _DateMinimumDateFin;
            }
            set
            {
                _DateMinimumDateFin = value;
                OnPropertychanged("DateMinimumDateFin");
            }
        }

        private DateTime _DateDebut;
        public DateTime DateDebut
        {
            get
            {
                return _DateDebut;
            }
            set
            {
                _DateDebut = value;
                OnPropertychanged("DateDebut");
            }
        }

        private DateTime _DateFin;
        public DateTime DateFin
        {
            get
            {
                return _DateFin;
            }
            set
            {
                _DateFin = value;
                OnPropertychanged("DateFin");
            }
        }
        private string _Commentaire;
        public string Commentaire
        {
            get
            {
                return _Commentaire;
            }
            set
            {
                _Commentaire = value;
                OnPropertychanged("Commentaire");
            }
        }

        /// <summary>
        /// One of the four leave-type amounts; CalculerNombreJoursPose sums them, and Enregistrer
        /// copies them to nbCongeAnnuel, nbJRTT, nbSansSolde and nbCongeExceptionnel.
        /// </summary>
        private double _CongePaye;
        public double CongePaye
        {
            get
            {
                return _CongePaye;
            }
            set
            {
                _CongePaye = value;
                OnPropertychanged("CongePaye");
            }
        }

        private double _CongeRTT;
        public double CongeRTT
        {
            get
            {
                return _CongeRTT;
            }
            set
            {
                _CongeRTT = value;
                OnPropertychanged("CongeRTT");
            }
        }

        private double _CongeSansSolde;
        public double CongeSansSolde
        {
            get
            {
                return _CongeSansSolde;
            }
            set
            {
                _CongeSansSolde = value;
                OnPropertychanged("CongeSansSolde");
            }
        }

        private double _CongeExceptionnel;
        public double CongeExceptionnel
        {
            get
            {
                return _CongeExceptionnel;
            }
            set
            {
                _CongeExceptionnel = value;
                OnPropertychanged("CongeExceptionnel");
            }
        }

        /// <summary>
        /// Working days of absence computed by CalculerNombreDeCongePris, always a whole number or
        /// a half.
        /// </summary>
        private double _NombreJrsAbscence;
        public double NombreJrsAbscence
        {
            get
            {
                return _NombreJrsAbscence;
            }
            set
            {
                _NombreJrsAbscence = value;
                OnPropertychanged("NombreJrsAbscence");
            }
        }

        /// <summary>
        /// Sum of the four amounts, or -1 when that sum exceeds NombreJrsAbscence; Enregistrer
        /// rejects -1 and any value different from NombreJrsAbscence.
        /// </summary>
        private double _NombreJrsPose;
        public double NombreJrsPose
        {
            get
            {
                return _NombreJrsPose;
            }
            set
            {
                _NombreJrsPose = value;
                OnPropertychanged("NombreJrsPose");
            }
        }

        /// <summary>
        /// Set in ChargerInfo to the opposite of the stored record's EstSynchronise flag.
        /// </summary>
        private bool _EstSynchronise = false;
        public bool EstSynchronise
        {
            get
            {
                return _EstSynchronise;
            }
            set
            {
                _EstSynchronise = value;
                OnPropertychanged("EstSynchronise");
            }
        }


        private bool _EstVisibleZone = false;
        public bool EstVisibleZone
        {
            get
            {
                return _EstVisibleZone;
            }
            set
            {
                _EstVisibleZone = value;
                OnPropertychanged("EstVisibleZone");
            }
        }

        private bool _EstVisibleBravo = false;
        public bool EstVisibleBravo
        {
            get
            {
                return _EstVisibleBravo;
            }
            set
            {
                _EstVisibleBravo = value;
                OnPropertychanged("EstVisibleBravo");
            }
        }

        /// <summary>
        /// Choices offered for each amount: 0 to NombreJrsAbscence in steps of 0.5, or null when
        /// there are no days of absence.
        /// </summary>
        private ObservableCollection<double> _LstJoursConge;
        public ObservableCollection<double> LstJoursConge
        {
            get
            {
                return _LstJoursConge;
            }
            set
            {
                _LstJoursConge = value;
                OnPropertychanged("LstJoursConge");
            }
        }
        /// <summary>
        /// The order matters, because ChargerListe fills the source lists that the next two calls
        /// wrap. The record's values reach the bindable properties only when ChargerInfo is called.
        /// </summary>
        public AbscenceViewModel(AbscenceDB abscence)
        {
            _abscenceDB = abscence;
            ChargerListe();
            ChargerListeMomentAbscence();
            ChargerListeModeReponse();
            InfoPortable = Globals.GetInfoPortable();
        }

        /// <summary>
        /// Loads existing leave request details into the view model properties.
        /// </summary>
        public void ChargerInfo()
        {
            try
            {
                Choix valeurSelectionne;
                // Defaults for a new request: start and end are both today plus one day.
                DateTime aujourdhui = DateTime.Now.Date;
                DateDebut = aujourdhui.AddDays(1);
                DateFin = DateDebut;

                // An Id above 0 means a stored record whose values overwrite the defaults. Moment
                // and response fields stored as 0 leave the current selection unchanged.
                if (_abscenceDB.Id > 0)
                {
                    DateDebut = _abscenceDB.DateDebut;

                    if (_abscenceDB.MomentDebut != 0)
                    {
                        // First() throws if the stored Id is not in the filtered list; the empty
                        // catch below then swallows it and leaves the later fields unloaded.
                        valeurSelectionne = AbscenceDepart.Where(e => e.Id == _abscenceDB.MomentDebut).First();
                        momentAbscenceDepart = valeurSelectionne;
                    }
                    DateFin = _abscenceDB.DateFin;
                    if (_abscenceDB.MomentFin != 0)
                    {
                        valeurSelectionne = AbscenceRetour.Where(e => e.Id == _abscenceDB.MomentFin).First();
                        momentAbscenceRetour = valeurSelectionne;
                    }
                    CongePaye = _abscenceDB.nbCongeAnnuel;
                    CongeRTT = _abscenceDB.nbJRTT;
                    CongeSansSolde = _abscenceDB.nbSansSolde;
                    CongeExceptionnel = _abscenceDB.nbCongeExceptionnel;

                    if (_abscenceDB.typeReponse != 0)
                    {
                        valeurSelectionne = Reponses.Where(e => e.Id == _abscenceDB.typeReponse).First();
                        ModeReponse = valeurSelectionne;
                    }

                    MailTelephone = _abscenceDB.TextSaisi;
                    Commentaire = _abscenceDB.CommentaireLibre;
                }

                // The bindable flag is the inverse of the stored one: true for an unsynchronised
                // record and false for a synchronised one.
                EstSynchronise = true;
                if (_abscenceDB.EstSynchronise)  EstSynchronise = false;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Loads available choice lists for absences.
        /// </summary>
        private void ChargerListe()
        {
            // Departure moments keep only the two etypeDepartAbsence values. Return moments keep
            // Ids 3 and 4, and CalculerNombreDeCongePris tests Id 3 directly.
            AbscenceDepart = (Globals.GetListPeriodeAbscences().Where(e => (e.Id == (int)etypeDepartAbsence.FindDeMatine || e.Id == (int)etypeDepartAbsence.FindDejournee))).ToList();
            AbscenceRetour = (Globals.GetListPeriodeAbscences().Where(e => (e.Id == 3 || e.Id == 4))).ToList();
            Reponses = Globals.GetListChoixReponseAbscence();
        }
        private void ChargerListeMomentAbscence()
        {
            momentAbscencesDepart = new ObservableCollection<Choix>(AbscenceDepart);
            momentAbscencesRetour = new ObservableCollection<Choix>(AbscenceRetour);
        }
        private void ChargerListeModeReponse()
        {
            modesReponse = new ObservableCollection<Choix>(Reponses);
        }
        /// <summary>
        /// Rebuilds the half-day choices from NombreJrsAbscence and clears the current split, so
        /// every amount must be picked again after the day count changes.
        /// </summary>
        public void ChargerListeJoursConge()
        {
            double start = 0;
            double end = _NombreJrsAbscence;
            double step = 0.5;

            List<double> decimals = new List<double>();

            // The reset happens before the positive test, so a zero or negative count leaves the
            // list null and all amounts at 0.
            LstJoursConge = null;
            NombreJrsPose = 0;
            CongePaye = 0;
            CongeRTT = 0;
            CongeSansSolde = 0;
            CongeExceptionnel = 0;
            // Example: 2.5 days gives (2.5 - 0) / 0.5 + 1 = 6 values: 0, 0.5, 1, 1.5, 2, 2.5. The
            // int cast truncates, so the list stops at the last half-day not above the count.
            if (_NombreJrsAbscence > 0)
            {
                // Génère la séquence avec LINQ
                decimals = Enumerable.Range(0, (int)((end - start) / step) + 1)
                     .Select(i => start + (i * step))
                     .ToList();
                LstJoursConge = new ObservableCollection<double>(decimals);
            }
        }

        /// <summary>
        /// Creates or updates the absence request entry in the local database.
        /// </summary>
        public void Enregistrer()
        {
            try
            {
                // The checks run in this order, and the first one that fails throws its
                // user-facing message; nothing is written unless all of them pass.
                if (_momentAbscenceDepart == null) throw new Exception("Selectionner un moment de la journée pour le debut");
                if (_momentAbscenceRetour == null) throw new Exception("Selectionner un moment de la journée pour le retour");
                if (_NombreJrsAbscence == 0) throw new Exception("Nombre de jour d'abscence égale à 0");
                // -1 is the marker CalculerNombreJoursPose sets when the split exceeds the days of
                // absence.
                if (_NombreJrsPose == -1) throw new Exception("Nombre de jour posé non-valide");
                if (_modeReponse == null)
                {
                    throw new Exception("Selectionner un mode reponse");
                }
                // Only Mail and Sms require MailTelephone; any other response mode accepts an
                // empty value.
                if (_modeReponse.Id == (int)etypeReponseDemandeAbscence.Mail || _modeReponse.Id == (int)etypeReponseDemandeAbscence.Sms)
                {
                    if (_modeReponse.Id == (int)etypeReponseDemandeAbscence.Mail)
                    {
                        if (String.IsNullOrEmpty(_MailTelephone)) throw new Exception("Veuillez saisir une adresse email");
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(_MailTelephone)) throw new Exception("Veuillez saisir un numero de téléphone");
                    }
                }
                // The split must cover exactly the days of absence; for example, 3 days split as 2
                // paid and 0.5 RTT gives 2.5 and is rejected.
                if (!(NombreJrsAbscence == NombreJrsPose)) throw new Exception("le nombre de jour reparti n'est pas égale au nombre de jour d'absence prévu");

                // A new record is built from the bindable fields, while Id and Enum come from the
                // held record so that an update targets the same entry.
                AbscenceDB AbscenceDBSaisi = new AbscenceDB();
                AbscenceDBSaisi.DateDebut = _DateDebut;
                AbscenceDBSaisi.MomentDebut = _momentAbscenceDepart.Id;
                AbscenceDBSaisi.DateFin = _DateFin;
                AbscenceDBSaisi.MomentFin = _momentAbscenceRetour.Id;

                AbscenceDBSaisi.nbCongeAnnuel = _CongePaye;
                AbscenceDBSaisi.nbJRTT = _CongeRTT;
                AbscenceDBSaisi.nbSansSolde = _CongeSansSolde;
                AbscenceDBSaisi.nbCongeExceptionnel = _CongeExceptionnel;

                AbscenceDBSaisi.typeReponse = _modeReponse.Id;
                AbscenceDBSaisi.TextSaisi = _MailTelephone;
                AbscenceDBSaisi.CommentaireLibre = _Commentaire;

                AbscenceDBSaisi.Id = _abscenceDB.Id;
                AbscenceDBSaisi.Enum = _abscenceDB.Enum;
                // Id 0 selects insert and any other Id selects update. The returned record
                // replaces the held one, so a later call takes the update path if that record
                // carries its new Id.
                if (_abscenceDB.Id == 0) _abscenceDB = Globals.serviceDao.InsererAbscenceDB(AbscenceDBSaisi);
                else _abscenceDB = Globals.serviceDao.UpdateAbscenceDB(AbscenceDBSaisi);
            }
            catch (Exception exep)
            {
                throw exep;
            }
        }
        /// <summary>
        /// Example: with 3 days of absence, 1 paid and 1.5 RTT give 2.5; 2 paid and 1.5 RTT give
        /// 3.5, which exceeds 3 and sets NombreJrsPose to -1.
        /// </summary>
        public void CalculerNombreJoursPose()
        {
            double CongeTotal = 0;
            CongeTotal = CongePaye + CongeRTT + CongeSansSolde + CongeExceptionnel;
            if (CongeTotal > _NombreJrsAbscence) NombreJrsPose = -1;
            else NombreJrsPose = CongeTotal;
        }
        /// <summary>
        /// Shows the success marker only when a positive split matches the days of absence exactly,
        /// starting from false so that a stale true is cleared.
        /// </summary>
        public void AfficherBravo()
        {
            EstVisibleBravo = false;
            if (NombreJrsPose > 0 && NombreJrsPose == NombreJrsAbscence) EstVisibleBravo = true;
        }
        /// <summary>
        /// Counts weekdays in the range, removes weekday holidays, then adjusts the first and last
        /// day according to the chosen moments, with a floor of 0. The result is 0 when either
        /// moment is unset.
        /// </summary>
        public void CalculerNombreDeCongePris()
        {
            List<CalendrierJourneeTravailDB> CalendrierJourneesDB;
            int nbJoursFériés = 0;
            CalendrierJourneesDB = Globals.serviceDao.GetCalendrierJourneesDB();
            if (CalendrierJourneesDB != null && CalendrierJourneesDB.Count > 0) CalendrierJourneesDB = CalendrierJourneesDB.OrderBy(e => e.Date).ToList();
           
            // Counts only holidays in the range that fall on a weekday, matching
            // CalculerNombreJours, which counts weekdays only; each one removes one day.
            nbJoursFériés = CalendrierJourneesDB.Where(e => e.typeJourneeAngenda == (int)eTypeJourneeAngenda.Ferie && e.Date >= _DateDebut && e.Date <= _DateFin
                                                && (e.Date.DayOfWeek != DayOfWeek.Saturday && e.Date.DayOfWeek != DayOfWeek.Sunday)).Count();
            CalendrierJourneeTravailDB jourdebut=null;
          
            try
            {
                // First() throws when no calendar entry has exactly this date, and the empty catch
                // leaves jourdebut null so the first-day adjustment is skipped. The comparison
                // includes the time part.
                jourdebut = CalendrierJourneesDB.Where(e => e.Date == _DateDebut).First();
            }
            catch (Exception) { }
            CalendrierJourneeTravailDB jourFin = null;
            try
            {
                jourFin = CalendrierJourneesDB.Where(e => e.Date == _DateFin).First();
            }
            catch (Exception) { }
            double nombreJours;
            // Example: Monday to Friday with no holidays gives 5 before the first-day and last-day
            // adjustments.
            nombreJours = CalculerNombreJours();
            if (_momentAbscenceDepart != null && _momentAbscenceRetour != null)
            {
                // Holidays are removed first; the floor applied after the adjustments keeps ranges
                // made only of holidays and half days from going below 0.
                nombreJours = nombreJours - nbJoursFériés;
                // cas où le matin c'est ferier je l'a retire
                if (jourdebut != null)
                {
                    if (jourdebut.typeJourneeAngenda != (int)eTypeJourneeAngenda.Ferie && jourdebut.typeJourneeAngenda != (int)eTypeJourneeAngenda.EntrepriseFerme && 
                        (jourdebut.Date.DayOfWeek != DayOfWeek.Saturday && jourdebut.Date.DayOfWeek != DayOfWeek.Sunday))
                    {
                        // On a normal working first day, a FindDeMatine departure removes half a
                        // day and any other departure removes a whole day; continuing the example,
                        // 5 - 0.5 = 4.5.
                        nombreJours -= _momentAbscenceDepart.Id == (int)etypeDepartAbsence.FindDeMatine ? 0.5 : 1;// je retire la demi journée que je suis sur l'application
                    }
                    else if (jourdebut.typeJourneeAngenda == (int)eTypeJourneeAngenda.EntrepriseFerme )
                    {
                        // je suis sur le jour modifier et j'la modifie à une demi journée.
                        nombreJours -= _momentAbscenceDepart.Id == (int)etypeDepartAbsence.FindDeMatine ? 0.5 : 1;
                    }
                }
                // je regarde si le jour de fin est ferier et que je ne l'ai pas inclus dans le calcule du nombre de jour
                if (jourFin != null)
                {
                    // The last day removes 1 for return moment 3 and 0.5 otherwise; continuing the
                    // example with moment 4, 4.5 - 0.5 = 4. A closed-company last day gets the
                    // same reduction but only on a weekday, unlike the first-day branch.
                    if (jourFin.typeJourneeAngenda != (int)eTypeJourneeAngenda.Ferie && jourFin.typeJourneeAngenda != (int)eTypeJourneeAngenda.EntrepriseFerme &&
                        (jourFin.Date.DayOfWeek != DayOfWeek.Saturday && jourFin.Date.DayOfWeek != DayOfWeek.Sunday))
                    {
                        nombreJours -= (_momentAbscenceRetour.Id == 3) ? 1 : 0.5;// je retire la demi journée que je suis sur l'application
                    }
                    else if (jourFin.typeJourneeAngenda == (int)eTypeJourneeAngenda.EntrepriseFerme && (jourFin.Date.DayOfWeek != DayOfWeek.Saturday && 
                                                                 jourFin.Date.DayOfWeek != DayOfWeek.Sunday))
                    {
                        // je suis sur le jour modifier et j'la modifie à une demi journée.
                        nombreJours -= (_momentAbscenceRetour.Id == 3) ? 1 : 0.5;// je retire la demi journée que je suis sur l'application
                    }
                }
                // je considère le cas ou le jour ferier est posé pour le retour sur le travail
                nombreJours = nombreJours < 0 ? 0 : nombreJours;
            }
            else
            {
                nombreJours = 0;
            }
            NombreJrsAbscence = nombreJours;
        }
        /// <summary>
        /// Counts Monday to Friday dates from DateDebut to DateFin inclusive, and returns 0 when
        /// the end is before the start. Example: Friday to the next Monday gives 2.
        /// </summary>
        private int CalculerNombreJours()
        {
            DateTime current = _DateDebut;
            DateTime end = _DateFin;
            int count = 0;
            while (current <= end)
            {
                if (current.DayOfWeek != DayOfWeek.Saturday && current.DayOfWeek != DayOfWeek.Sunday)
                {
                    count++;
                }
                current = current.AddDays(1);
            }
            return count;
        }
        /// <summary>
        /// Email keyboard for Mail, telephone keyboard for Sms; any other mode keeps the previous
        /// keyboard.
        /// </summary>
        public void DefinirTypeSaisieClavier()
        {
            if (_modeReponse != null)
            {
                if (_modeReponse.Id == (int)etypeReponseDemandeAbscence.Mail) TypeKeyboard = Keyboard.Email;
                if (_modeReponse.Id == (int)etypeReponseDemandeAbscence.Sms) TypeKeyboard = Keyboard.Telephone;
            }
        }
        /// <summary>
        /// Hides the contact zone first. For Mail or Sms it then prefills MailTelephone with the
        /// owner's email or phone and shows the zone, which overwrites anything typed earlier.
        /// </summary>
        public void ChargerInformationSelonModeReponse()
        {
            EstVisibleZone = false;
            if (_modeReponse != null && InfoPortable != null)
            {
                if ((_modeReponse.Id == (int)etypeReponseDemandeAbscence.Mail || _modeReponse.Id == (int)etypeReponseDemandeAbscence.Sms))
                {
                    if (_modeReponse.Id == (int)etypeReponseDemandeAbscence.Mail) MailTelephone = InfoPortable.Email;
                    else MailTelephone = InfoPortable.TelProprio;
                    EstVisibleZone = true;
                }
            }
        }
        /// <summary>
        /// Callers pass property names as literal strings, so renaming a property means updating
        /// its string as well.
        /// </summary>
        private void OnPropertychanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
