/*
 * Defines the SQLite row for one workday. It stores a date, dossier, city and up to two morning
 * and two evening loads, each with a quantity, unit id and comment. It also stores the start and
 * end times of the morning, the afternoon and the driving periods, with comments, and flags for
 * meal break, on-site, sync and validation. A computed label, which is not stored, derives the day
 * type from the two half-day flags.
 */
using System;

namespace MELRIREL.TABLES
{
    public class JourneeTravailDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
        public int TypeEmploi { get; set; }
        public bool EstSynchronise { get; set; }
        public DateTime Date { get; set; }
        public int IdDossier { get; set; }
        public string Commentaire { get; set; }
        public int IdVille { get; set; }
        public string CommentaireVille { get; set; }
        /// <summary>
        /// The quantity is nullable so an unset load can be told apart from a zero quantity. The
        /// unit id and comment beside it are not nullable and default to 0 and null.
        /// </summary>
        public double? QuantiteChargementMatin { get; set; }
        public int IdUniteChargementMatin { get; set; }
        public string CommentaireChargementMatin { get; set; }
        public double? QuantiteChargementMatin1 { get; set; }
        public int IdUniteChargementMatin1 { get; set; }
        public string CommentaireChargementMatin1 { get; set; }
        public int TempsAdditionnelMatin { get; set; }
        public double? QuantiteChargementSoir { get; set; }
        public int IdUniteChargementSoir { get; set; }
        public string CommentaireChargementSoir { get; set; }
        public double? QuantiteChargementSoir1 { get; set; }
        public int IdUniteChargementSoir1 { get; set; }
        public string CommentaireChargementSoir1 { get; set; }
        public int TempsAdditionnelSoir { get; set; }
        public bool PauseRepas { get; set; }
        public bool SurChantier { get; set; }
        public TimeSpan DebutMatin { get; set; }
        public string commentaireDebutMatin { get; set; }
        public TimeSpan FinMatin { get; set; }
        public string commentaireFinMatin { get; set; }
        public TimeSpan DebutAprem { get; set; }
        public string commentaireDebutAprem { get; set; }
        
        public TimeSpan FinAprem { get; set; }
        

        public string commentaireFinAprem { get; set; }

        public TimeSpan DebutConduiteMatin { get; set; }
        public TimeSpan FinConduiteMatin { get; set; }
        public TimeSpan DebutConduiteSoir { get; set; }
        public TimeSpan FinConduiteSoir { get; set; }
        public bool EstTravailMatin { get; set; }
        public bool EstTravailMidi { get; set; }
        public bool EstValide { get; set; }


        /// <summary>
        /// The Ignore attribute keeps this computed label out of the table, so it is rebuilt from
        /// the flags on each read.
        /// </summary>
        [SQLite.Ignore]
        public string LibelleTypeJournee
        {
            get
            {
                string retour = String.Empty;
                // When both half-day flags are false the label is the full-day one. For example,
                // EstTravailMatin=false and EstTravailMidi=false yields "Journée complète".
                if (!EstTravailMatin && !EstTravailMidi)
                {
                    retour = "Journée complète";
                }
                else
                {
                    // If both flags are true, the morning test is checked first, so the label is
                    // the morning half-day one.
                    if (EstTravailMatin)
                        retour = "Demi-journee matin";
                    else
                        retour = "Demi-journée apres-midi";
                }

                return retour;
            }
        }
    }
}
