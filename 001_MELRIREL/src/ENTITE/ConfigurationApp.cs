/*
 * Bundles the reference lists and settings fetched by ChargerConfiguration, which stores the whole
 * object through InsererConfiguration.
 */
using System.Collections.Generic;

namespace MELRIREL.ENTITE
{
    public class ConfigurationApp
    {
        public List<ConfigurationTypePanneDossierCommentaire> ConfigurationTypePanneDossierCommentaires { get; set; }
        public List<TypePanneDossier> TypesPannesDossier { get; set; }
        public List<Dossier> Dossiers { get; set; }
        public List<Ville> Villes { get; set; }
        public List<Unite> Unites { get; set; }
        public List<TypeEmploi> Emplois { get; set; }
        public List<CalendrierJourneeTravail> calendrierJourneeTravails { get; set; }
        public List<TypeSalarie> Salaries { get; set; }

        /// <summary>
        /// Added to the first day of the current month to give Globals.MinDatehistorique; 10 in
        /// March gives March 11.
        /// </summary>
        public int NbJoursJourneeRemonte { get; set; }

        /// <summary>
        /// Same offset rule, giving Globals.MinDateAbsence.
        /// </summary>
        public int NbJoursMinDateDeclarationAbsence { get; set; }
        public List<Lien> Liens { get; set; }
    }
}
