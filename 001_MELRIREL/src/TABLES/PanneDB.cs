/*
 * Defines an auto-numbered SQLite row for a breakdown entry. It holds the idDossierDB and idPanne
 * ids, the date of the breakdown, material details, a comment, the time of entry and a sync flag.
 */
using System;

namespace MELRIREL.TABLES
{
    public class PanneDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int id { get; set; }
        public int idDossierDB { get; set; }
        public int idPanne { get; set; }
        public DateTime datePanne { get; set; }
        public string DetaitMateriel { get; set; }
        public string Commentraire { get; set; }
        public bool Synchronise { get; set; }
        public DateTime DateSaisie { get; set; }
    }
}
