/*
 * Extends the interim working-day view model for company staff. The constructor lets the base load
 * the day, then reads the loading/unloading units. ChargerTypeEmploi narrows the job types to
 * non-interim ones, and GestionAffichageZone shows the vehicle and town zones from the selected
 * type's flags. ChargerInfo calls the base, then copies the four loading blocks from
 * journeeTravail into bindable properties, along with the vehicle when the type needs one.
 * Enregistrer runs extra checks, lets the base store the day, then writes the town, the extra
 * times and the blocks back onto the stored day and updates it.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using MELRIREL.TABLES;
using MELRIREL.UTILS;

namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// View model for the working-day screen of company staff ("TEAM MELRIREL"). It is the interim
    /// one with the non-interim job types, the zones shown by the flags of the selected type, and
    /// the loading/unloading blocks, whose extra time counts in the total.
    /// </summary>
    public class JourneeTravailViewModel : JourneeTravailInterimViewModel
    {
        /*****************************************************************************************/
        /*                                  VARIABLES LOCALES                                    */
        /*****************************************************************************************/
        private UniteDB _ChargementDechargementMatin;
        /// <summary>
        /// Backing fields of four blocks, two in the morning (Matin, Matin1) and two in the evening
        /// (Soir, Soir1), each with a unit, a quantity and a comment.
        /// </summary>
        private UniteDB _ChargementDechargementMatin1;
        private UniteDB _ChargementDechargementSoir;
        private UniteDB _ChargementDechargementSoir1;
        /// <summary>
        /// Quantities are nullable, so an untouched entry stays distinct from an entered 0.
        /// </summary>
        private double? _QuantiteChargementDechargementMatin;
        private double? _QuantiteChargementDechargementMatin1;
        private double? _QuantiteChargementDechargementSoir;
        private double? _QuantiteChargementDechargementSoir1;
        private string _CommentaireChargementDechargementMatin;
        private string _CommentaireChargementDechargementMatin1;
        private string _CommentaireChargementDechargementSoir;
        private string _CommentaireChargementDechargementSoir1;

        /*****************************************************************************************/
        /*                                  GETTER SETTER                                        */
        /*****************************************************************************************/
        #region "Getter Setter"
        public ObservableCollection<UniteDB> unites { get; private set; }

        /// <summary>
        /// A null unit means none was chosen; Enregistrer saves it as id 0.
        /// </summary>
        public UniteDB ChargementDechargementMatin
        {
            get { return _ChargementDechargementMatin; }
            set { _ChargementDechargementMatin = value; OnPropertychanged("ChargementDechargementMatin"); }
        }
        /// <summary>
        /// Second morning block, filled and stored independently of the first.
        /// </summary>
        public UniteDB ChargementDechargementMatin1
        {
            get { return _ChargementDechargementMatin1; }
            set { _ChargementDechargementMatin1 = value; OnPropertychanged("ChargementDechargementMatin1"); }
        }
        public UniteDB ChargementDechargementSoir
        {
            get { return _ChargementDechargementSoir; }
            set { _ChargementDechargementSoir = value; OnPropertychanged("ChargementDechargementSoir"); }
        }
        public UniteDB ChargementDechargementSoir1
        {
            get { return _ChargementDechargementSoir1; }
            set { _ChargementDechargementSoir1 = value; OnPropertychanged("ChargementDechargementSoir1"); }
        }
        /// <summary>
        /// Null stands for no quantity typed and is stored as null, not 0.
        /// </summary>
        public double? QuantiteChargementDechargementMatin
        {
            get { return _QuantiteChargementDechargementMatin; }
            set { _QuantiteChargementDechargementMatin = value; OnPropertychanged("QuantiteChargementDechargementMatin"); }
        }
        public double? QuantiteChargementDechargementMatin1
        {
            get { return _QuantiteChargementDechargementMatin1; }
            set { _QuantiteChargementDechargementMatin1 = value; OnPropertychanged("QuantiteChargementDechargementMatin1"); }
        }
        public double? QuantiteChargementDechargementSoir
        {
            get { return _QuantiteChargementDechargementSoir; }
            set { _QuantiteChargementDechargementSoir = value; OnPropertychanged("QuantiteChargementDechargementSoir"); }
        }
        public double? QuantiteChargementDechargementSoir1
        {
            get { return _QuantiteChargementDechargementSoir1; }
            set { _QuantiteChargementDechargementSoir1 = value; OnPropertychanged("QuantiteChargementDechargementSoir1"); }
        }
        /// <summary>
        /// Free text per block, stored as typed; no check is made on its length or content.
        /// </summary>
        public string CommentaireChargementDechargementMatin
        {
            get { return _CommentaireChargementDechargementMatin; }
            set { _CommentaireChargementDechargementMatin = value; OnPropertychanged("CommentaireChargementDechargementMatin"); }
        }
        public string CommentaireChargementDechargementMatin1
        {
            get { return _CommentaireChargementDechargementMatin1; }
            set { _CommentaireChargementDechargementMatin1 = value; OnPropertychanged("CommentaireChargementDechargementMatin1"); }
        }
        public string CommentaireChargementDechargementSoir
        {
            get { return _CommentaireChargementDechargementSoir; }
            set { _CommentaireChargementDechargementSoir = value; OnPropertychanged("CommentaireChargementDechargementSoir"); }
        }
        public string CommentaireChargementDechargementSoir1
        {
            get { return _CommentaireChargementDechargementSoir1; }
            set { _CommentaireChargementDechargementSoir1 = value; OnPropertychanged("CommentaireChargementDechargementSoir1"); }
        }
        #endregion

        /// <summary>
        /// Constructeur pour saisie journée de travail salarié
        /// </summary>
        public JourneeTravailViewModel(JourneeTravailDB journee) : base(journee)
        {
            // Runs after the base constructor, so unites is still null during it; if reading the
            // units fails, unites stays null and the page gets no unit list.
            try
            {
                // Charger la liste des unités de chargement/déchargement
                unites = new ObservableCollection<UniteDB>(Globals.serviceDao.GetUnites());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Charger la liste des types emploi salarié : tous sauf les types intérim
        /// </summary>
        protected override void ChargerTypeEmploi()
        {
            try
            {
                // Drops the three interim job types by id (CONDUITE, SERVICE, RENFORT); on failure
                // typeemplois keeps whatever it held before.
                typeemplois = new ObservableCollection<TypeEmploiDB>(Globals.serviceDao.TypeEmplois()
                    .Where(e => e.Id != (int)Globals.TypeEmploiEnum.CONDUITE && e.Id != (int)Globals.TypeEmploiEnum.SERVICE && e.Id != (int)Globals.TypeEmploiEnum.RENFORT));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Charger journée de travail en cours, avec les blocs chargement/déchargement
        /// </summary>
        public override void ChargerInfo()
        {
            // The base runs first, so the vehicle it sets is replaced below for every type that
            // shows one.
            base.ChargerInfo();
            try
            {
                // Charger chargement/déchargement
                ChargementDechargementMatin = Globals.serviceDao.GetUnite(journeeTravail.IdUniteChargementMatin);
                QuantiteChargementDechargementMatin = journeeTravail.QuantiteChargementMatin;
                CommentaireChargementDechargementMatin = journeeTravail.CommentaireChargementMatin;
                ChargementDechargementMatin1 = Globals.serviceDao.GetUnite(journeeTravail.IdUniteChargementMatin1);
                QuantiteChargementDechargementMatin1 = journeeTravail.QuantiteChargementMatin1;
                CommentaireChargementDechargementMatin1 = journeeTravail.CommentaireChargementMatin1;
                // All these reads share one try, so a single failure skips every later assignment,
                // the vehicle included, and is not reported.
                ChargementDechargementSoir = Globals.serviceDao.GetUnite(journeeTravail.IdUniteChargementSoir);
                QuantiteChargementDechargementSoir = journeeTravail.QuantiteChargementSoir;
                CommentaireChargementDechargementSoir = journeeTravail.CommentaireChargementSoir;
                ChargementDechargementSoir1 = Globals.serviceDao.GetUnite(journeeTravail.IdUniteChargementSoir1);
                QuantiteChargementDechargementSoir1 = journeeTravail.QuantiteChargementSoir1;
                CommentaireChargementDechargementSoir1 = journeeTravail.CommentaireChargementSoir1;

                // The base reloads the vehicle for CONDUITE only; here for every type that shows one.
                if (journeeTravail.Id > 0 && typeEmploiSelected != null && typeEmploiSelected.AfficherSelectionVehicule)
                    VehiculeSelected = Globals.FormaterDossierDb(Globals.serviceDao.GetDossierById(journeeTravail.IdDossier));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gestion affichage zones selon les indicateurs du type emploi sélectionné
        /// NOTA: pas de zone conduite pour les salariés
        /// </summary>
        public override void GestionAffichageZone()
        {
            // A null type hides both zones; no other zone is set here.
            EstVehiculeVisible = typeEmploiSelected != null && typeEmploiSelected.AfficherSelectionVehicule;
            EstVisibleZoneVille = typeEmploiSelected != null && typeEmploiSelected.AfficherSelectionVille;
        }

        /// <summary>
        /// Calculer temps total de travail, temps de chargement/déchargement compris
        /// </summary>
        public override void CalculerTempsTotalTravail()
        {
            // Example: the base gives 7:00, the morning and afternoon are both worked,
            // TempsAdditionnelMatin is 30 and TempsAdditionnelSoir is 15, so the total becomes
            // 7:45; with only the morning worked it is 7:30.
            base.CalculerTempsTotalTravail();
            try
            {
                // As TempsTotalTravailConverter: the extra morning minutes count with a worked
                // morning, the extra evening minutes with a worked afternoon.
                if (this.EstTravailMatin)
                    TotalHeureTravaillee = TotalHeureTravaillee + new TimeSpan(0, journeeTravail.TempsAdditionnelMatin, 0);
                // EstTravailMidi is the afternoon flag, so the evening minutes follow it; an
                // exception here keeps whatever total was reached, the base one included.
                if (this.EstTravailMidi)
                    TotalHeureTravaillee = TotalHeureTravaillee + new TimeSpan(0, journeeTravail.TempsAdditionnelSoir, 0);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Enregistrer l'ensemble des saisies, chargement/déchargement compris
        /// </summary>
        public override void Enregistrer()
        {
            try
            {
                // Vehicle and town are required when the selected type shows them. A missing type
                // is reported by the base first.
                if (typeEmploiSelected != null)
                {
                    // Both checks run before the base saves, so a missing vehicle or town stops
                    // the save with nothing stored.
                    if (typeEmploiSelected.AfficherSelectionVehicule && VehiculeSelected == null)
                        throw new Exception("Véhicule non-selectionné");
                    // The town is checked after the vehicle, so only the first missing one is
                    // reported.
                    if (typeEmploiSelected.AfficherSelectionVille && VilleSelected == null)
                        throw new Exception("Ville non-selectionnée");
                }

                // The base checks the times and stores the day as a new object; what was typed on
                // the current one is kept to complete the stored day.
                JourneeTravailDB saisie = journeeTravail;
                // After this call journeeTravail is the stored day, while saisie still points to
                // the object the user typed on, which is the only source of the town comment and
                // extra times below.
                base.Enregistrer();

                // typeEmploiSelected is non-null here because the base throws first on a missing
                // type, and VilleSelected is non-null because of the town check above.
                if (typeEmploiSelected.AfficherSelectionVille)
                {
                    // The town id comes from the selection, but its comment comes from saisie,
                    // since the base's new object does not carry what was typed.
                    journeeTravail.IdVille = VilleSelected.Id;
                    journeeTravail.CommentaireVille = saisie.CommentaireVille;
                }

                // Chargement/déchargement
                journeeTravail.TempsAdditionnelMatin = saisie.TempsAdditionnelMatin;
                // Minutes, added to the total by CalculerTempsTotalTravail when the matching
                // half-day is worked.
                journeeTravail.TempsAdditionnelSoir = saisie.TempsAdditionnelSoir;
                // A block with no unit is stored with id 0, while its quantity and comment are
                // kept as typed.
                journeeTravail.IdUniteChargementMatin = ChargementDechargementMatin != null ? ChargementDechargementMatin.Id : 0;
                journeeTravail.QuantiteChargementMatin = QuantiteChargementDechargementMatin;
                journeeTravail.CommentaireChargementMatin = CommentaireChargementDechargementMatin;
                journeeTravail.IdUniteChargementMatin1 = ChargementDechargementMatin1 != null ? ChargementDechargementMatin1.Id : 0;
                journeeTravail.QuantiteChargementMatin1 = QuantiteChargementDechargementMatin1;
                journeeTravail.CommentaireChargementMatin1 = CommentaireChargementDechargementMatin1;
                journeeTravail.IdUniteChargementSoir = ChargementDechargementSoir != null ? ChargementDechargementSoir.Id : 0;
                journeeTravail.QuantiteChargementSoir = QuantiteChargementDechargementSoir;
                journeeTravail.CommentaireChargementSoir = CommentaireChargementDechargementSoir;
                journeeTravail.IdUniteChargementSoir1 = ChargementDechargementSoir1 != null ? ChargementDechargementSoir1.Id : 0;
                journeeTravail.QuantiteChargementSoir1 = QuantiteChargementDechargementSoir1;
                journeeTravail.CommentaireChargementSoir1 = CommentaireChargementDechargementSoir1;

                // A second write of the same day: the base stored it without these fields, and
                // this update completes it; if it throws, the day stays stored without them.
                Globals.serviceDao.UpdateJourneeTravailDB(journeeTravail);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
