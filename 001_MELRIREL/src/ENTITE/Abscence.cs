/*
 * Holds one absence request: its requested, start and end dates with start and end moments, day
 * counts per absence kind, the answer type, status and free texts. Lists of these travel inside
 * DemandesAbscence.
 */
using MELRIREL.ENUMS;
using System;

namespace MELRIREL.ENTITE
{
    public class Abscence
    {
        public DateTime DateDemande { get; set; }

        public DateTime DateDebut { get; set; }

        public String MomentDebut { get; set; }

        public DateTime DateFin { get; set; }

        public String MomentFin { get; set; }

        /// <summary>
        /// Counts are Double, so fractional day counts can be held.
        /// </summary>
        public Double nbCongeAnnuel { get; set; }

        public Double nbJRTT { get; set; }

        public Double nbSansSolde { get; set; }

        public Double nbCongeExceptionnel { get; set; }

        public etypeReponseDemandeAbscence typeReponse { get; set; }

        public string TextSaisi { get; set; }

        public string CommentaireLibre { get; set; }

        public int Statut { get; set; }

        public string Motif { get; set; }

        public int Enum{get;set;}


    }
}
