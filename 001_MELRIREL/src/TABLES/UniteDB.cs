/*
 * Defines the SQLite row for a unit label, keyed by a caller-supplied Id.
 */
namespace MELRIREL.TABLES
{
    public class UniteDB
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string Libelle { get; set; }
    }
}
