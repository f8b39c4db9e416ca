/*
 * SQLite row linking an IdVille and an IdZone to a DateDebut–DateFin range; Id is assigned on
 * insert.
 */
using System;
using SQLite;

namespace MELRIREL.TABLES
{
    public class ChantierDB
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int IdVille { get; set; }

        public DateTime DateDebut { get; set; }

        public DateTime DateFin { get; set; }

        public int IdZone { get; set; }

    }
}
