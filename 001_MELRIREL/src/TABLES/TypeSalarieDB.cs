/*
 * Defines a SQLite row that pairs a Ctyp code with its label under an auto-incremented Id.
 */
namespace MELRIREL.TABLES
{
   public class TypeSalarieDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
        public string Ctyp { get; set; }
        public string Libelle { get; set; }
    }
}
