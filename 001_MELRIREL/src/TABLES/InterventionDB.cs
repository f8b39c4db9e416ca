/*
 * Defines an auto-numbered SQLite row that links idSalarie and idTypeInvention to a quantity and a
 * time spent.
 */
namespace MELRIREL.TABLES
{
    public class InterventionDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int id { get; set; }
        public int idSalarie { get; set; }
        public int idTypeInvention { get; set; }
        public double Quantite { get; set; }
        public double TempsPasse { get; set; }
    }
}
