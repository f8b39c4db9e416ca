/*
 * Lets callers get a sqlite-net SQLiteConnection without depending on how it is opened.
 */
using SQLite;

namespace MELRIREL.Persistence
{
    public interface ISQLiteDB
    {
        SQLiteConnection GetConnection();
    }
}
