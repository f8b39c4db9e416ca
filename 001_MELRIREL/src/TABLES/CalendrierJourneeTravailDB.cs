/*
 * SQLite row pairing a Date with a TimeSpan Heure, a Valide flag and an int typeJourneeAngenda; Id
 * is assigned on insert.
 */
using System;
using SQLite;

namespace MELRIREL.TABLES
{
    public class CalendrierJourneeTravailDB
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public DateTime Date { get; set; }

        public TimeSpan Heure { get; set; }
        public bool Valide { get; set; }

        public int typeJourneeAngenda { get; set; }
    }
}
