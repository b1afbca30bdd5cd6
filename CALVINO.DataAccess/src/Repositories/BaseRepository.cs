/*
 * Gives every repository a shared ISqliteProvider and asks it for an async connection each time
 * SqliteAsyncConnection is read.
 */
using SQLite;
using CALVINO.DataAccess.Interfaces;

namespace CALVINO.DataAccess.Repositories
{
    public class BaseRepository
    {
        protected readonly ISqliteProvider SqliteProvider;

        protected SQLiteAsyncConnection SqliteAsyncConnection => SqliteProvider.GetAsyncConnection();

        public BaseRepository(ISqliteProvider sqliteProvider)
        {
            SqliteProvider = sqliteProvider;
        }
    }
}
