using System;
using SQLite;

namespace MELRIREL.TABLES
{
    /// <summary>
    /// The key property is private, which SQLite-net does not map by default.
    /// </summary>
    public class ChantierDB
    {
        [PrimaryKey, AutoIncrement]
        private int Id { get; set; }

        public int IdVille { get; set; }

        public DateTime DateDebut { get; set; }

        public DateTime DateFin { get; set; }

        public int IdZone { get; set; }

    }
}
