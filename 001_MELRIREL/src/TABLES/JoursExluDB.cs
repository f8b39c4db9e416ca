/*
 * Defines an auto-numbered SQLite row that holds one date in Jours and a Synchronise flag.
 */
using System;

namespace MELRIREL.TABLES
{
    public class JoursExluDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
        public DateTime Jours { get; set; }
        public bool Synchronise { get; set; }
    }
}
