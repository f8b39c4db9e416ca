/*
 * Backs a screen for entering or editing one working day: morning and afternoon hours, driving
 * hours, city, vehicle and job type. The constructor loads the cities, vehicles and job types. The
 * caller then runs ChargerInfo, which fills the bound properties from the stored day, its calendar
 * entry and any absence on that date. Property setters raise PropertyChanged so the view follows
 * edits. Enregistrer checks the entered hours against the calendar start hour, fixed 12:30 and
 * 13:30 marks and absences, then inserts or updates a new JourneeTravailDB through
 * Globals.serviceDao.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MELRIREL.ENTITE;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using System.Runtime.CompilerServices;

namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// Holds the day being edited in _journeeTravail. Most helpers read their inputs from the
    /// public properties, while Enregistrer reads the backing time fields directly, so a value
    /// written only to a field is still saved.
    /// </summary>
    public class JourneeTravailInterimViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /*****************************************************************************************/
        /*                                  VARIABLES LOCALES                                    */
        /*****************************************************************************************/
        private JourneeTravailDB _journeeTravail;
        /// <summary>
        /// Backing field for CalendrierJourneeSelected; its Heure is the start hour that
        /// EstDateDebutJourneeValide checks against.
        /// </summary>
        private CalendrierJourneeTravailDB _CalendrierJourneeSelected;

        /// <summary>
        /// Backing field of VehiculeSelected; writing it directly raises no PropertyChanged.
        /// </summary>
        public DossierDB _VehiculeSelected;

        private VilleDB _VilleSelected;
        private TypeEmploiDB _typeEmploiSelected;

        /// <summary>
        /// Time-of-day values bound to the time pickers. TimeSpan defaults to zero, so any time
        /// never loaded or picked reads as 00:00.
        /// </summary>
        private TimeSpan _HeureDebutConduiteMatin;
        private TimeSpan _HeureFinConduiteMatin;
        private TimeSpan _HeureDebutMatin;
        private TimeSpan _HeureFinMatin;
        private TimeSpan _HeureDebutAprem;
        private TimeSpan _HeureFinAprem;
        private TimeSpan _HeureDebutConduiteSoir;
        private TimeSpan _HeureFinConduiteSoir;
        /// <summary>
        /// Computed totals, recalculated only by CalculerTempsTotalTravail and
        /// CalculerTempsTotalConduite, never by the hour setters themselves.
        /// </summary>
        private TimeSpan _TotalHeureTravaillee;
        private TimeSpan _TotalHeureConduite;
        /// <summary>
        /// EstActifMatin and EstActifMidi are both cleared by DefinirZoneActifSelonDate when the
        /// date has any absence record.
        /// </summary>
        private bool _EstActifMatin;
        private bool _EstActifMidi;
        private bool _EstVisibleZoneConduite;
        private bool _EstVisibleZoneVille;
        private bool _EstActif;
        private bool _RepasMidi;
        private bool _ChangerHeureFinMatineeDebutAprem;
        private bool _EstSynchronise;
        private bool _EstVisibleRepasChantier;
        /// <summary>
        /// Per-half-day enable flags, set by GestionActivationZoneSaisieSelonDate from the absence
        /// record's Matin and ApresMidi flags.
        /// </summary>
        private bool _IsEnableZoneMatin;
        private bool _IsEnableZoneSoir;
        /// <summary>
        /// These two flags decide which hours Enregistrer validates and copies, and which spans the
        /// totals add up.
        /// </summary>
        private bool _EstTravailMatin;
        private bool _EstTravailMidi;
        private bool _EstVehiculeVisible;

        /// <summary>
        /// Text shown about the expected start of the day, built by
        /// DefinirEtatSaisieDebutJourneeSuiteSelectionDate.
        /// </summary>
        private string _EtatSaieDebutjournee;

        /// <summary>
        /// Raw vehicle list filled once by ChargerVehicules; ChargerVehiculeSelonTypeEmploi copies
        /// it into the bound vehicules collection.
        /// </summary>
        private List<DossierDB> lstDossierDB;
        private ObservableCollection<DossierDB> _vehicules;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /*****************************************************************************************/
        /*                                  VARIABLES PUBLIQUES                                  */
        /*****************************************************************************************/
        #region "Variables published"
        public JourneeTravailDB journeeTravail
        {
            // The getter returns the same field that methods also read as _journeeTravail, so
            // replacing journeeTravail changes what both names see.
            get { return _journeeTravail; }
            private set { _journeeTravail = value; }
        }
        /// <summary>
        /// Left null by the constructor when ChargerVille finds no city or fails.
        /// </summary>
        public ObservableCollection<VilleDB> villes { get; private set; }
        /// <summary>
        /// Filled by ChargerTypeEmploi; stays null when no type passes its filter.
        /// </summary>
        public ObservableCollection<TypeEmploiDB> typeemplois { get; protected set; }

        public bool EstVehiculeVisible
        {
            get { return _EstVehiculeVisible; }
            set
            {
                _EstVehiculeVisible = value;
                OnPropertychanged("EstVehiculeVisible");
            }
        }

        /// <summary>
        /// Stays null until ChargerVehiculeSelonTypeEmploi runs, even though the constructor
        /// already loaded lstDossierDB.
        /// </summary>
        public ObservableCollection<DossierDB> vehicules
        {
            get { return _vehicules; }
            set
            {
                _vehicules = value;
                OnPropertychanged("vehicules");
            }
        }
        /// <summary>
        /// Set by ChargerInfo from InformationDate and may be null. The setter raises no
        /// notification, so the view is not told when it changes.
        /// </summary>
        public CalendrierJourneeTravailDB CalendrierJourneeSelected
        {
            get { return _CalendrierJourneeSelected; }
            set
            {   
                _CalendrierJourneeSelected = value;
            }
        }
        #endregion
        /*****************************************************************************************/
        /*                                  GETTER SETTER                                        */
        /*****************************************************************************************/
        #region "Getter Setter"


        public string EtatSaieDebutjournee
        {
            get { return _EtatSaieDebutjournee; }
            set
            {
                _EtatSaieDebutjournee = value;
                OnPropertychanged("EtatSaieDebutjournee");
            }
        }
        public bool EstTravailMatin
        {
            get { return _EstTravailMatin; }
            set
            {
                _EstTravailMatin = value;
                OnPropertychanged("EstTravailMatin");
            }
        }
        public bool EstTravailMidi
        {
            get { return _EstTravailMidi; }
            set
            {
                _EstTravailMidi = value;
                OnPropertychanged("EstTravailMidi");
            }
        }
        public bool IsEnableZoneSoir
        {
            get { return _IsEnableZoneSoir; }
            set
            {
                _IsEnableZoneSoir = value;
                OnPropertychanged("IsEnableZoneSoir");
            }
        }
        public bool IsEnableZoneMatin
        {
            get { return _IsEnableZoneMatin; }
            set
            {
                _IsEnableZoneMatin = value;
                OnPropertychanged("IsEnableZoneMatin");
            }
        }

        public bool EstVisibleRepasChantier
        {
            get { return _EstVisibleRepasChantier; }
            set
            {
                _EstVisibleRepasChantier = value;
                OnPropertychanged("EstVisibleRepasChantier");
            }
        }
        public bool EstSynchronise
        {
            get { return _EstSynchronise; }
            set
            {
                _EstSynchronise = value;
                OnPropertychanged("EstSynchronise");
            }
        }

        public bool ChangerHeureFinMatineeDebutAprem
        {
            get { return _ChangerHeureFinMatineeDebutAprem; }
            set
            {
                _ChangerHeureFinMatineeDebutAprem = value;
                OnPropertychanged("ChangerHeureFinMatineeDebutAprem");
            }
        }

        public bool RepasMidi
        {
            get { return _RepasMidi; }
            set
            {
                _RepasMidi = value;
                OnPropertychanged("RepasMidi");
            }
        }

        public bool EstVisibleZoneVille
        {
            get { return _EstVisibleZoneVille; }
            set
            {
                _EstVisibleZoneVille = value;
                OnPropertychanged("EstVisibleZoneVille");
            }
        }
        public bool EstActif
        {
            get { return _EstActif; }
            set
            {
                _EstActif = value;
                OnPropertychanged("EstActif");
            }
        }

        public bool EstVisibleZoneConduite
        {
            get { return _EstVisibleZoneConduite; }
            set
            {
                _EstVisibleZoneConduite = value;
                OnPropertychanged("EstVisibleZoneConduite");
            }
        }
        
        public VilleDB VilleSelected
        {
            get { return _VilleSelected; }
            set
            {
                _VilleSelected = value;
                OnPropertychanged("VilleSelected");
            }
        }
        public DossierDB VehiculeSelected
        {
            get { return _VehiculeSelected; }
            set
            {
                _VehiculeSelected = value;
                OnPropertychanged("VehiculeSelected");
            }
        }
        public TypeEmploiDB typeEmploiSelected
        {
            get { return _typeEmploiSelected; }
            set
            {
                _typeEmploiSelected = value;
                OnPropertychanged("typeEmploiSelected");
            }
        }
        public TimeSpan TotalHeureConduite
        {
            get { return _TotalHeureConduite; }
            set
            {
                _TotalHeureConduite = value;
                OnPropertychanged("TotalHeureConduite");
            }
        }
        public TimeSpan TotalHeureTravaillee
        {
            get { return _TotalHeureTravaillee; }
            set
            {
                _TotalHeureTravaillee = value;
                OnPropertychanged("TotalHeureTravaillee");
            }
        }
        public TimeSpan HeureDebutMatin
        {
            get { return _HeureDebutMatin; }
            set
            {
                _HeureDebutMatin = value;
                OnPropertychanged("HeureDebutMatin");
            }
        }
        public TimeSpan HeureFinMatin
        {
            get { return _HeureFinMatin; }
            set
            {
                _HeureFinMatin = value;
                OnPropertychanged("HeureFinMatin");
            }
        }
        public TimeSpan HeureDebutAprem
        {
            get { return _HeureDebutAprem; }
            set
            {
                _HeureDebutAprem = value;
                OnPropertychanged("HeureDebutAprem");
            }
        }
        public TimeSpan HeureFinAprem
        {
            get { return _HeureFinAprem; }
            set
            {
                _HeureFinAprem = value;
                OnPropertychanged("HeureFinAprem");
            }
        }
        public TimeSpan HeureDebutConduiteMatin
        {
            get { return _HeureDebutConduiteMatin; }
            set
            {
                _HeureDebutConduiteMatin = value;
                OnPropertychanged("HeureDebutConduiteMatin");
            }
        }
        public TimeSpan HeureFinConduiteMatin
        {
            get { return _HeureFinConduiteMatin; }
            set
            {
                _HeureFinConduiteMatin = value;
                OnPropertychanged("HeureFinConduiteMatin");
            }
        }
        public TimeSpan HeureDebutConduiteSoir
        {
            get { return _HeureDebutConduiteSoir; }
            set
            {
                _HeureDebutConduiteSoir = value;
                OnPropertychanged("HeureDebutConduiteSoir");
            }
        }
        public TimeSpan HeureFinConduiteSoir
        {
            get { return _HeureFinConduiteSoir; }
            set
            {
                _HeureFinConduiteSoir = value;
                OnPropertychanged("HeureFinConduiteSoir");
            }
        }

        public bool EstActifMatin
        {
            get { return _EstActifMatin; }
            set
            {
                _EstActifMatin = value;
                OnPropertychanged("EstActifMatin");
            }
        }
        public bool EstActifMidi
        {
            get { return _EstActifMidi; }
            set
            {
                _EstActifMidi = value;
                OnPropertychanged("EstActifMidi");
            }
        }
        /// <summary>
        /// Lower bound for date selection: the later of the device's hire date and
        /// Globals.MinDatehistorique. When the hire date comes after that minimum, the hire date is
        /// returned. Otherwise the minimum is returned.
        /// </summary>
        public DateTime MinimumSelectableDate
        {
            get {
                InfoPortable info = Globals.GetInfoPortable();
                if (info.DateEmbauche >= Globals.MinDatehistorique)
                    return info.DateEmbauche;
                else
                    return Globals.MinDatehistorique;
            }
        }
        /// <summary>
        /// TRUE SELON TYPE EMPLOI SELECTIONNE
        /// FALSE SELON TYPE EMPLOI SELECTIONNE
        /// </summary>
        public bool EstVisible
        {
            // Evaluated on each read and never notified, so bindings only see a new value when
            // something else makes them read it again.
            get
            {
                // With no job type chosen yet, the dependent content stays visible.
                if (typeEmploiSelected == null)
                {
                    return true;
                }
                else
                {
                    // Only the CONDUITE job type gives true. SERVICE and RENFORT give false.
                    return typeEmploiSelected.Id == (int)Globals.TypeEmploiEnum.CONDUITE;
                }
            }
        }
        #endregion
    
        /// <summary>
        /// Constructeur pour saisie NOUVELLE journée de travail
        /// </summary>
        public JourneeTravailInterimViewModel(JourneeTravailDB journee)
        {
            // Selections start null and only the reference lists are loaded here. The day's own
            // hours, calendar entry and flags are filled later by ChargerInfo, so ChargerInfo must
            // be called before those properties mean anything.
            villes = null;
            VehiculeSelected = null;
            typeEmploiSelected = null;
            VilleSelected = null;
            // Sets the field directly, so no PropertyChanged is raised for journeeTravail.
            _journeeTravail = journee;
            ChangerHeureFinMatineeDebutAprem = false;
            ChargerVille();
            ChargerVehicules();
            ChargerTypeEmploi();
        }

        /// <summary>
        /// Charger journée de travail en cours
        /// </summary>
        public virtual void ChargerInfo()
        {
            // Any exception thrown in this method is swallowed. Properties set before the failing
            // step keep their new values, and the steps after it do not run.
            try
            {
                // An Id above zero means a stored day. It is reloaded from the DAO, and the
                // reloaded object replaces _journeeTravail, so every later read in this method
                // uses the stored values.
                if(_journeeTravail.Id>0)
                {
                    // Charger journée du calendrier en cours
                    journeeTravail = Globals.serviceDao.GetJourneeTravailDB(_journeeTravail.Id);

                    // SELON TYPE EMPLOI
                    if (journeeTravail.TypeEmploi == (int)Globals.TypeEmploiEnum.CONDUITE)
                        VehiculeSelected = Globals.FormaterDossierDb(Globals.serviceDao.GetDossierById(_journeeTravail.IdDossier));
                    // Charger Type emploi
                    typeEmploiSelected = Globals.serviceDao.GetTypeEmploi(journeeTravail.TypeEmploi);
                    // Charger Ville
                    VilleSelected = Globals.serviceDao.GetVille(journeeTravail.IdVille);
                }
                // Indicateur Journée scindée
                RepasMidi = true;

                // RepasMidi ends up equal to the day's PauseRepas flag.
                RepasMidi = _journeeTravail.PauseRepas;
                // For a new day, HeureDebutMatin is left untouched, so it keeps any value already
                // placed by DefinirHoraireDebutJourneeSuiteSelectionDate, or 00:00.
                if (_journeeTravail.Id>0)
                {
                    HeureDebutMatin = _journeeTravail.DebutMatin;
                }
                // Charger Hoaraire Travail
                HeureFinMatin = _journeeTravail.FinMatin;
                // The remaining hours are copied for new days too, so a new day shows whatever the
                // passed-in JourneeTravailDB carried.
                HeureDebutAprem = _journeeTravail.DebutAprem;
                HeureFinAprem = _journeeTravail.FinAprem;
                // Driving hours are copied for every job type, even though GestionAffichageZone
                // only shows them for CONDUITE.
                HeureDebutConduiteMatin = journeeTravail.DebutConduiteMatin;
                HeureFinConduiteMatin = journeeTravail.FinConduiteMatin;
                // Si retour dans l'entreprise
                HeureDebutConduiteSoir = journeeTravail.DebutConduiteSoir;
                HeureFinConduiteSoir = journeeTravail.FinConduiteSoir;
                
                // Charger horaire calendrier selon date de la journee en cours
                CalendrierJourneeSelected = InformationDate(journeeTravail.Date);
                // These two flags must be set before the totals are computed, because both
                // Calculer methods test them.
                EstTravailMatin = _journeeTravail.EstTravailMatin;
                EstTravailMidi = _journeeTravail.EstTravailMidi;
                // Activer ou desactiver la saisie selon etat telephonie
                if (CalendrierJourneeSelected != null)
                    ActiverDesactiverSaisie(CalendrierJourneeSelected.Valide);
                // The resulting view flag is the negation of the stored EstSynchronise: a stored
                // true gives false here.
                EstSynchronise = true;
                if (_journeeTravail.EstSynchronise) EstSynchronise = false;
                // Totals and the meal-on-site zone are only computed for stored days; a new day
                // shows two zero totals and leaves EstVisibleRepasChantier unchanged.
                if (_journeeTravail.Id > 0)
                {
                    // Calcul temps total travail
                    CalculerTempsTotalTravail();
                    // Calcul temps total de conduite
                    CalculerTempsTotalConduite();
                    // Visible ou non la zone repas-chantier
                    AfficherMasquerRepasChantier();
                }
                else
                {
                    // Calcul temps total travail
                    TotalHeureTravaillee = new TimeSpan(0, 0, 0);
                    // Calcul temps total de conduite
                    TotalHeureConduite = new TimeSpan(0, 0, 0);
                }

                // Gestion Zoen Saisie Selon Date( en vérifiant l'existence en Absence)
                GestionActivationZoneSaisieSelonDate();

                // Determiner zone actif selon date
                DefinirZoneActifSelonDate();
                // Gestion affichage zone de saisie
                GestionAffichageZone();
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Determiner zone actif selon date
        /// </summary>
        private void DefinirZoneActifSelonDate()
        {
            // Both flags default to true. Any absence record whose Date equals the day's Date,
            // whether it covers the morning, the afternoon or both, turns both flags off.
            try
            {
                // Jounalière pour vérifier si matin et soir travaillé
                JourneeAbsenceDB journeeAbsence = null;
                // Charger les dates en absence
                List<JourneeAbsenceDB> absences= Globals.serviceDao.GetJourneesAbsence();
                EstActifMatin = true;
                EstActifMidi = true;
                // Chercher si selected existe en absence
                try
                {
                    // First() throws when nothing matches; the empty catch turns that into "no
                    // absence", and the same happens if the list came back null. DateTime equality
                    // compares the time part too, so only exact matches count.
                    journeeAbsence = absences.Where(e => e.Date == _journeeTravail.Date).First();
                }
                catch (Exception) { }

                // Si trouvé, donc journée en absence mune ou complète
                if (journeeAbsence != null)
                {
                     EstActifMatin = false;
                     EstActifMidi = false;
                }

            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Charger liste des villes
        /// </summary>
        private void ChargerVille()
        {
            // The list is sorted by Libelle before it is copied, so the dropdown shows cities in
            // alphabetical order.
            List<VilleDB> lstVille = null;
            try
            {
                // Charger liste ville
                lstVille = Globals.serviceDao.GetVilles();
                // On a null or empty result, villes is never created and keeps the null set by the
                // constructor.
                if (lstVille != null && lstVille.Count > 0)
                {
                    // Trier liste des vilels
                    lstVille = lstVille.OrderBy(e => e.Libelle).ToList();
                    // Charger liste dropdown
                    villes = new ObservableCollection<VilleDB>();
                    foreach (VilleDB ville in lstVille)
                    {
                        villes.Add(ville);
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Charger liste des vehicules
        /// OU
        /// Charger liste des poids lourds
        /// </summary>
        private void ChargerVehicules()
        {
            // The result is only stored here. It reaches the view when
            // ChargerVehiculeSelonTypeEmploi copies it.
            try
            {
                // Filtrer liste des vehicules
                lstDossierDB = Globals.GetDossierVehiculeRoutier();
            }
            catch (Exception)
            {              
            }
        }

        /// <summary>
        /// Protected and virtual so a subclass can supply a different job type list.
        /// </summary>
        protected virtual void ChargerTypeEmploi()
        {
            try
            {
                List<TypeEmploiDB> lstTypeEmploi = Globals.serviceDao.TypeEmplois();
                if (lstTypeEmploi != null && lstTypeEmploi.Count > 0)
                {
                    // Only CONDUITE, SERVICE and RENFORT are kept from the full list of job types.
                    List<TypeEmploiDB> lstFilter = lstTypeEmploi.Where(e => e.Id == (int)Globals.TypeEmploiEnum.CONDUITE || e.Id == (int)Globals.TypeEmploiEnum.SERVICE || e.Id == (int)Globals.TypeEmploiEnum.RENFORT).ToList();
                    // If none of the three types is present, typeemplois keeps its earlier value,
                    // which is null on first load.
                    if (lstFilter.Count > 0)
                    {
                        typeemplois = new ObservableCollection<TypeEmploiDB>(lstFilter);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Enregistrer l'ensemble des saisies
        /// </summary>
        public virtual void Enregistrer()
        {
            // Validation failures throw an Exception whose French message is meant for the user.
            // Every exception, including DAO failures, is rethrown to the caller. Nothing is saved
            // unless every check passes.
            try
            {
                // The job type is checked first because later checks read typeEmploiSelected.Id.
                if (typeEmploiSelected == null)
                    throw new Exception("Type poste non-selectionné");

                // A vehicle is required only for CONDUITE; for other types one is still saved if
                // selected.
                if ((VehiculeSelected == null) && typeEmploiSelected.Id == (int)Globals.TypeEmploiEnum.CONDUITE)
                    throw new Exception("Véhicule non-selectionné");

                // Initialiser
                JourneeTravailDB journee = new JourneeTravailDB();

                // City and city comment are saved only for CONDUITE. Other job types store the
                // default IdVille.
                if (typeEmploiSelected.Id == (int)Globals.TypeEmploiEnum.CONDUITE)
                {
                    if (VilleSelected == null)
                        throw new Exception("Ville non-selectionnée");

                    journee.IdVille = VilleSelected.Id;

                    journee.CommentaireVille = _journeeTravail.CommentaireVille;

                    // When the morning is worked, all four driving times are copied, evening times
                    // included. So a CONDUITE day without afternoon work still saves its evening
                    // driving times.
                    if (EstTravailMatin)
                    {
                        journee.DebutConduiteMatin = _HeureDebutConduiteMatin;
                        journee.FinConduiteMatin = _HeureFinConduiteMatin;
                        journee.DebutConduiteSoir = _HeureDebutConduiteSoir;
                        journee.FinConduiteSoir = _HeureFinConduiteSoir;
                    }
                }

                // The date always comes from the loaded day and cannot be changed here.
                journee.Date = this.journeeTravail.Date;
                journee.EstTravailMatin = EstTravailMatin;
                journee.EstTravailMidi = EstTravailMidi;

                // Verifier si journée saisie du matin absence existant de type Arret
                JourneeAbsenceDB journeeAbsenceExistante = null;
                // A failing absence lookup is ignored and treated as "no absence", so all hour
                // checks then apply.
                try
                {
                    journeeAbsenceExistante = Globals.serviceDao.GetJourneeAbsence(journee.Date);
                }
                catch (Exception){}

                journee.TypeEmploi = typeEmploiSelected.Id;

                journee.Commentaire = this._journeeTravail.Commentaire;
                if (VehiculeSelected != null)
                    journee.IdDossier = VehiculeSelected.Id;

                //******************Workflow matin ou soir ou justification pour EMPLOYE partant en vacances si heure non valide***************/
                bool isMatinValideEnAbsence = false;
                // Morning checks apply when there is no absence, or when the absence does not
                // cover the morning.
                if (journeeAbsenceExistante != null)
                {
                    // Attention traiter le CAS journée arrêt
                    if (!journeeAbsenceExistante.Matin)
                        isMatinValideEnAbsence = true;
                }
                else
                {
                    // Pas de journée absence valide
                    isMatinValideEnAbsence = true;
                }

                if (isMatinValideEnAbsence)
                {
                    if (EstTravailMatin)
                    {
                        // Controle sur heure début matin
                        if (!EstDateDebutJourneeValide() && string.IsNullOrEmpty(this.journeeTravail.commentaireDebutMatin))
                            throw new Exception("Heure de debut de matinée non valide, vous deviez commencer à: " + CalendrierJourneeSelected.Heure.ToString() + "." + Environment.NewLine + "Veuillez indiquer en commentaire la raison.");
                        // Controle cohérence heure debut matin et heure de fin matin
                        if (_HeureFinMatin <= _HeureDebutMatin)
                            throw new Exception("Heure de fin de matinée non valide");                        
                        // Controle cohérence sur heure fin matin
                        if (_HeureFinMatin != new TimeSpan(12, 30, 0) && string.IsNullOrEmpty(this.journeeTravail.commentaireFinMatin))
                            throw new Exception("Veuillez indiquer la raison pour laquelle l'heure de fin du matin n'est pas 12h30");

                        // With afternoon work as well, the day's last hour must come after the
                        // morning start.
                        if (this.EstTravailMidi)
                            if (this.HeureFinAprem <= this._HeureDebutMatin)
                                throw new Exception("Heure fin dernier client non valide par rapport à heure début premier client.");
                    }
                }
                   
                // Copying is gated only by EstTravailMatin, so morning hours are saved even when
                // the morning checks above were skipped because of an absence.
                if (EstTravailMatin)
                {
                    // SAISIE HORAIRE NORMAL JOURNEE
                    journee.DebutMatin = this._HeureDebutMatin;
                    journee.commentaireDebutMatin = this.journeeTravail.commentaireDebutMatin;

                    journee.FinMatin = this._HeureFinMatin;
                    journee.commentaireFinMatin = this.journeeTravail.commentaireFinMatin;

                    // This overwrites the morning driving times set for CONDUITE with the same
                    // fields, and also sets them for other job types.
                    journee.DebutConduiteMatin = this._HeureDebutConduiteMatin;
                    journee.FinConduiteMatin = this._HeureFinConduiteMatin;
                }
                journee.PauseRepas = RepasMidi;
                // MAJ zone repas-chantier
                try
                {
                    // SurChantier is kept only when the afternoon span is at least 45 minutes, the
                    // same threshold used by AfficherMasquerRepasChantier. 13:30 to 14:10 gives 40
                    // minutes, so it is not copied. The span is tested even when the afternoon is
                    // not worked.
                    if ((HeureFinAprem - HeureDebutAprem).TotalMinutes >= 45)
                    {
                        journee.SurChantier = journeeTravail.SurChantier;
                    }
                    
                }
                catch (Exception)
                {
                    
                }

                //******************Workflow matin ou soir ou justification pour EMPLOYE partant en vacances si heure non valide***************/
                bool isApremValideEnAbsence = false;
                // Afternoon checks apply when there is no absence, or when the absence does not
                // cover the afternoon.
                if (journeeAbsenceExistante != null)
                {
                    // Attention traiter le CAS journée arrêt
                    if (!journeeAbsenceExistante.ApresMidi)
                        isApremValideEnAbsence = true;                    
                }
                else
                {
                    // Pas de journée absence valide
                    isApremValideEnAbsence = true;
                }

                if (isApremValideEnAbsence)
                {
                    if (EstTravailMidi)
                    {
                        // The afternoon end must come strictly after the afternoon start.
                        if (_HeureFinAprem <= _HeureDebutAprem)
                            throw new Exception("Heure fin dernier client non valide");
                        journee.DebutAprem = _HeureDebutAprem;
                        // Any afternoon start other than exactly 13:30 needs
                        // commentaireDebutAprem; 14:00 without a comment throws.
                        if (_HeureDebutAprem != new TimeSpan(13, 30, 0) && string.IsNullOrEmpty(this.journeeTravail.commentaireDebutAprem))
                            throw new Exception("Veuillez indiquer la raison pour laquelle l'heure de début d'apres-midi n'est pas 13h30");

                        if (typeEmploiSelected.Id == (int)Globals.TypeEmploiEnum.CONDUITE)
                        {
                            // For CONDUITE, the return to the company must come after leaving the
                            // last client. The evening driving times are then stored again,
                            // overwriting those copied at the morning step.
                            if (_HeureFinConduiteSoir <= _HeureDebutConduiteSoir )
                                throw new Exception("Heure d'arrivée dans l'entreprise incoherente par rapport à l'heure du dernier client.");

                            journee.DebutConduiteSoir = _HeureDebutConduiteSoir;
                            journee.FinConduiteSoir = _HeureFinConduiteSoir;
                        }
                        // Initialiser le commentaire
                        journee.commentaireDebutAprem = this.journeeTravail.commentaireDebutAprem;
                        // Afternoon hours and comments are only stored when the afternoon is
                        // worked and not covered by an absence; otherwise they keep defaults.
                        journee.FinAprem = _HeureFinAprem;
                        journee.commentaireFinAprem = this.journeeTravail.commentaireFinAprem;
                    }
                }
                // Id 0 marks a day not yet stored. It is inserted only when
                // JourneeTravailDejaSaisie returns true; a false result throws "Journée déjà
                // saisie".
                if (journeeTravail.Id == 0)
                {
                    // Verifier la saisie de la journee
                    if (!Globals.serviceDao.JourneeTravailDejaSaisie(journee))
                        throw new Exception("Journée déjà saisie");
                    // Inserer
                    journeeTravail = Globals.serviceDao.InsererJourneeTravailDB(journee);
                }
                else
                {
                    // Update
                    journee.Id = journeeTravail.Id;
                    // The update reuses the loaded Id, and journeeTravail is replaced by the
                    // object the DAO returns, so later reads see the saved version.
                    journeeTravail = Globals.serviceDao.UpdateJourneeTravailDB(journee); 
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Notifier changement valeur variable
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertychanged([CallerMemberName] string propertyName = "")
        {
            // Each setter passes its own property name explicitly. CallerMemberName only fills the
            // name when a caller omits it.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Activer desactiver borne du TimePicker
        /// </summary>
        /// <param name="value"></param>
        public void ActiverDesactiverSaisie(bool value)
        {
            // Activer la saisie ou non
            EstActif = value;
        }
        /// <summary>
        /// Définir l'heure de début de journée en fonction de l'horaire calendrier tel avec la date
        /// </summary>
        /// <param name="date"></param>
        public void DefinirHoraireDebutJourneeSuiteSelectionDate(CalendrierJourneeTravailDB date)
        {
            // Vérifier heure libre
            if (date.Heure.TotalMinutes == new TimeSpan(1, 00, 00).TotalMinutes)
                HeureDebutMatin = new TimeSpan(0, 0, 0);
            else
                HeureDebutMatin = date.Heure;
        }
        /// <summary>
        /// Définir text info Etat de la salaie de debut de journée
        /// </summary>
        /// <param name="date"></param>
        public void DefinirEtatSaisieDebutJourneeSuiteSelectionDate(CalendrierJourneeTravailDB date)
        {
            // The wording depends on the day. A date before today uses past tense, and today or a
            // later date uses present tense. The same 01:00 check picks the free-schedule wording,
            // and other hours are shown as hh:mm, so 07:30 reads "07:30".
            string textEtat = string.Empty;
            // Vérifier si date du jour
            if (journeeTravail.Date < DateTime.Now.Date)
            {
                if (date.Heure.TotalMinutes == new TimeSpan(1, 00, 00).TotalMinutes)
                    textEtat = "Vous êtiez en horaire LIBRE pour le debut de journée";
                else
                    textEtat = "Vous deviez commencer à: " + date.Heure.ToString(@"hh\:mm") + " pour le debut de journée";
            }
            else
            {
                // Vérifier heure libre
                if (date.Heure.TotalMinutes == new TimeSpan(1, 00, 00).TotalMinutes)
                    textEtat = "Aujourd'hui, horaire LIBRE pour le debut de journée";
                else
                    textEtat = "Vous pouvez commencer à: " + date.Heure.ToString(@"hh\:mm") + " pour le debut de journée";
            }
            
            EtatSaieDebutjournee = textEtat;

        }
        /// <summary>
        /// GESTION AFFICHAGE COMPOSANT MOBILE
        /// Gestion affichage zone conduite en fonction du type emploi
        /// NOTA: Les zones conduite apparaissent UNIQUEMENT pour les conducteurs de travaux
        /// </summary>
        public virtual void GestionAffichageZone()
        {
            // Both zones start hidden, so a null job type or any type other than CONDUITE hides
            // the driving and city zones.
            bool visibleZoneConduite = false;
            bool visibleZoneVille = false;
            if (typeEmploiSelected != null)
            {
                // Selon type emploi
                if (typeEmploiSelected.Id == (int)Globals.TypeEmploiEnum.CONDUITE)
                {
                    visibleZoneConduite = true;
                    visibleZoneVille = true;
                }
            }
            // Both properties are always assigned, which raises notifications even when nothing
            // changed.
            EstVisibleZoneConduite = visibleZoneConduite;
            EstVisibleZoneVille = visibleZoneVille;
        }
        /// <summary>
        /// Retourner info calendrier de la date
        /// </summary>
        /// <param name="date"></param>
        public CalendrierJourneeTravailDB InformationDate(DateTime date)
        {
            // Returns the DAO result as is, which may be null when the date has no calendar entry;
            // exceptions go to the caller.
            try
            {
                CalendrierJourneeTravailDB calendrierJournee = null;
                
                // Recherche si valeur présente en local
                calendrierJournee = Globals.serviceDao.GetDateCalendrierMelrirelDB(date);
                
                return calendrierJournee;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Vérifier si heure début saisie inférieur à l'horaire valide
        /// </summary>
        private bool EstDateDebutJourneeValide()
        {
            // True when the calendar hour is the 01:00 free-schedule value, or when the entered
            // start is at or after the calendar hour. For a calendar hour of 08:00, a start of
            // 08:05 passes and 07:50 fails. A null calendar entry throws.
            return CalendrierJourneeSelected.Heure == new TimeSpan(1, 00, 00) || HeureDebutMatin >= CalendrierJourneeSelected.Heure;
        }
        /// <summary>
        /// Gerer Ouverture fin matin début apres-midi
        /// </summary>
        public void DefinirHoraireFinMatineeRepriseApresMidi()
        {
            // Definir horaire fin de matinée
            if (this.EstTravailMatin)
                HeureFinMatin = new TimeSpan(12, 30, 00);
            // Definir horaire de debut apres-midi
            HeureDebutAprem = new TimeSpan(13, 30, 00);
        }
        /// <summary>
        /// Charger liste véhicule selon type emploi choisi
        /// </summary>
        public void ChargerVehiculeSelonTypeEmploi()
        {
            // Despite its name, this copies the whole lstDossierDB without filtering by job type.
            try
            {
                List<DossierDB> lstDossierFiltreSelonType = null;

                // Clearing first raises one notification with null before the new collection is
                // published.
                vehicules = null;
                // Filtrer liste des vehicules
                lstDossierFiltreSelonType = lstDossierDB;
                
                // Charger la liste qualification dans liste dropdown
                vehicules = new ObservableCollection<DossierDB>(lstDossierFiltreSelonType);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calculer temps total de travail
        /// </summary>
        public virtual void CalculerTempsTotalTravail()
        { 
            try
            {
                // The total starts at zero and only worked half days are added. Example: 08:00 to
                // 12:30 plus 13:30 to 17:00 gives 4:30 plus 3:30, so 8:00.
                TotalHeureTravaillee = new TimeSpan(0, 0, 0);
                if (this.EstTravailMatin)
                {
                    // Nothing is clamped: an end earlier than the start gives a negative span that
                    // lowers the total.
                    TimeSpan tempsMatinTravaille = (HeureFinMatin - HeureDebutMatin);
                    TotalHeureTravaillee = tempsMatinTravaille;
                }
                // Si travail midi
                if (this.EstTravailMidi)
                {
                    TimeSpan tempsApremTravaille = (HeureFinAprem - HeureDebutAprem);
                    TotalHeureTravaillee = TotalHeureTravaillee + tempsApremTravaille; 
                }
            }
            catch (Exception){}
        }

        /// <summary>
        /// Calculer temps total de conduite
        /// </summary>
        public void CalculerTempsTotalConduite()
        {
            try
            {
                // Reset to zero first. If typeEmploiSelected is null, reading Id throws, the catch
                // swallows it, and the total stays zero.
                TotalHeureConduite = new TimeSpan(0, 0, 0);
                if (typeEmploiSelected.Id == (int)Globals.TypeEmploiEnum.CONDUITE)
                {
                    // The morning driving span is used as is, with no clamping. Example: 07:00 to
                    // 07:45 gives 0:45.
                    if (this.EstTravailMatin)
                    {
                        TimeSpan tempsMatinConduite = this._HeureFinConduiteMatin - this._HeureDebutConduiteMatin;
                        TotalHeureConduite = tempsMatinConduite;
                    }

                    if (this.EstTravailMidi)
                    {
                        // The evening driving span is added when the afternoon is worked. Example:
                        // 17:00 to 17:30 adds 0:30, so with the morning example the total is 1:15.
                        TimeSpan tempsApremConduite = this._HeureFinConduiteSoir - this._HeureDebutConduiteSoir;
                        TotalHeureConduite = TotalHeureConduite + tempsApremConduite;
                    }
                }

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Activer desactiver horaire de fin matinée et debut apres-midi
        /// </summary>
        /// <param name="valeur"></param>
        public void ActiverDesactiverHoraireFinMatineeDebutAprem(bool valeur)
        {
            // Only stores the flag; no hours are changed here.
            ChangerHeureFinMatineeDebutAprem = valeur;
        }
        /// <summary>
        /// MAJ affichage zone repas-chantier
        /// Si la différence du temps entre la fin de l'apres-midi et début est au moins de 45min : ZONE OUVERTE
        /// </summary>
        public void AfficherMasquerRepasChantier()
        {
            try
            {
                // Starts hidden and opens at 45 minutes or more, inclusive. 13:30 to 14:15 is
                // exactly 45 and shows the zone; 13:30 to 14:10 keeps it hidden.
                EstVisibleRepasChantier = false;
                if ((HeureFinAprem - HeureDebutAprem).TotalMinutes >= 45)
                {
                    EstVisibleRepasChantier = true;
                }
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Retourner validité journée accueil selon date
        /// Si Date validité journée Absence TRUE
        /// </summary>
        public bool EstDateJourneeAbsence(DateTime date)
        {
            // Returns true only when an absence exists for the date and covers both the morning
            // and the afternoon. A half-day absence, no record, or a failing lookup all return
            // false.
            bool estDateJourneeAbsence = false;
            try
            {
                // Recherche si valeur présente en local
                JourneeAbsenceDB journeeAbsence = Globals.serviceDao.GetJourneeAbsence(date);
                // Attention: journée pas enAbsence totalement
                if (journeeAbsence != null)
                {
                    // Définir état journée accueil, si journee entière en absence : journee accueil non valide
                    if (journeeAbsence.Matin && journeeAbsence.ApresMidi)
                        estDateJourneeAbsence = true;
                }
            }
            catch (Exception)
            {

            }
            return estDateJourneeAbsence;
        }
        /// <summary>
        /// Définir selon date si il y a une  journée absence
        /// Verrouiller la zone saisie
        /// </summary>
        public void GestionActivationZoneSaisieSelonDate()
        {
            // Both zones start enabled and only a half-day absence disables one of them.
            // Exceptions are rethrown; ChargerInfo's own catch then swallows them.
            try
            {
                // NOTA prérempli à TRUE
                this.IsEnableZoneMatin = true;
                this.IsEnableZoneSoir = true;

                // Looks up the absence by the loaded day's date, so ChargerInfo must have set
                // journeeTravail first.
                JourneeAbsenceDB journeeAbsence = Globals.serviceDao.GetJourneeAbsence(this.journeeTravail.Date);
                // An absence covering both halves falls into the empty first branch, so both zones
                // stay enabled.
                if (journeeAbsence != null)
                {
                    // Si journée valide absence
                    if (journeeAbsence.Matin && journeeAbsence.ApresMidi)
                    { }
                    else if (journeeAbsence.Matin)
                    {
                        // Vérouiller zone matin
                        this.IsEnableZoneMatin = false;
                        // A morning-only absence locks the morning zone and leaves the evening
                        // zone open.
                        this.IsEnableZoneSoir = true;
                    }
                    else if (journeeAbsence.ApresMidi)
                    {
                        // Vérouiller zone soir
                        this.IsEnableZoneMatin = true;
                        // An afternoon-only absence locks the evening zone and leaves the morning
                        // zone open.
                        this.IsEnableZoneSoir = false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
