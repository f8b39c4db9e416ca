/*
 * Defines the SQLite row for a link string, with read and sync flags. Its Id is supplied by the
 * caller rather than auto-incremented.
 */
namespace MELRIREL.TABLES
{
    public class LienDB
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string Lien { get; set; }
        public bool EstLu { get; set; }
        public bool Synchronise { get; set; }
    }
}
