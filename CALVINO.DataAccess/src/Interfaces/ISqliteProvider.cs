/*
 * Contract that hands out synchronous and asynchronous sqlite-net connections to the database.
 */
using SQLite;

namespace CALVINO.DataAccess.Interfaces
{
    public interface ISqliteProvider
    {
        SQLiteAsyncConnection GetAsyncConnection();

        SQLiteConnection GetConnection();
    }
}
