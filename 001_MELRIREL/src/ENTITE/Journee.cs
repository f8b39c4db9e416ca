/*
 * One worked day: a day type, date, comments, an optional site city, morning and evening load
 * lists with extra time, four TempsTravail slots and absence and validity flags. Lists of these
 * travel in SynchroJourneeTravail and come back from GetJournees, whose result feeds both
 * InsererJourneeDeSollo and InsererAbsenceDeSollo.
 */
using System;
using System.Collections.Generic;

namespace MELRIREL.ENTITE
{
    public class Journee
    {
        public int typeJourne { get; set; }
        public DateTime Date { get; set; }
        public string Commentaire { get; set; }
        /// <summary>
        /// Nullable, so a day may have no site city.
        /// </summary>
        public int? idVilleChantier { get; set; }
        public string CommentaireVilleChantier { get; set; }
        public string Dcod { get; set; }
        public List<InformationChargement> informationChargementsMatin { get; set; }
        public int TempsAdditionnelMatin { get; set; }
        public List<InformationChargement> informationChargementsSoir { get; set; }
        public int TempsAdditionnelSoir { get; set; }
        public bool PauseRepas { get; set; }
        public bool SurChantier { get; set; }
        public TempsTravail HeureMatin { get; set; }
        public TempsTravail HeureApresMidi { get; set; }
        public TempsTravail ConduiteMatin { get; set; }
        public TempsTravail ConduiteSoir { get; set; }
        public bool EstJourneeAbsence { get; set; }
        public bool AbsenceMatin { get; set; }
        public bool AbsenceAprem { get; set; }
        public bool EstValide { get; set; }
    }
}
