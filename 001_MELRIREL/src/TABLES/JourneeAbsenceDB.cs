/*
 * Defines an auto-numbered SQLite row for an absence date, with separate morning and afternoon
 * flags.
 */
using System;

namespace MELRIREL.TABLES
{
    public class JourneeAbsenceDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
       

        public DateTime Date { get; set; }
        public bool Matin { get; set; }
        public bool ApresMidi { get; set; }
    }
}
