/*
 * Defines a SQLite row that holds a single integer Mode under an auto-incremented Id.
 */
namespace MELRIREL.TABLES
{
    public class ModeDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }

        public int Mode { get; set; }
    }
}
