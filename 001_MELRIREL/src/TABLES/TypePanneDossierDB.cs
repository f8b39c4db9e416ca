/*
 * Defines a locally auto-numbered SQLite row for a breakdown type, holding a separate idext value,
 * a Dtyp code and a label.
 */
namespace MELRIREL.TABLES
{
    public class TypePanneDossierDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int id { get; set; }
        public int idext { get; set; }
        public string Dtyp { get; set; }
        public string Libelle { get; set; }
    }
}
