/*
 * Hands shared code a SQLite.Net connection through one method.
 */
using SQLite.Net;

namespace MeteorLibraryPL.Interface
{
    public interface InterSQLite
    {
        SQLiteConnection GetConnection();
    }
}
