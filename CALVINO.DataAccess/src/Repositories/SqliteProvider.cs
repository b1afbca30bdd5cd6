using System.IO;
using SQLite;
using Xamarin.Essentials;
using CALVINO.DataAccess.Interfaces;

namespace CALVINO.DataAccess.Repositories
{
    /// <summary>
    /// Opens the database of one user: the file "&lt;userId&gt;.db3" in the app's data folder, so
    /// each user on the device has a cache of their own. The async connection is made once and
    /// shared by the repositories; every GetConnection is a new connection the caller closes.
    /// </summary>
    public class SqliteProvider : ISqliteProvider
    {
        private readonly object _sync = new object();
        private SQLiteAsyncConnection _asyncConnection;

        public SqliteProvider(string userId)
        {
            DatabasePath = Path.Combine(FileSystem.AppDataDirectory, userId + ".db3");
        }

        public string DatabasePath { get; }

        public SQLiteAsyncConnection GetAsyncConnection()
        {
            lock (_sync)
            {
                if (_asyncConnection == null)
                    _asyncConnection = new SQLiteAsyncConnection(DatabasePath);

                return _asyncConnection;
            }
        }

        public SQLiteConnection GetConnection()
        {
            return new SQLiteConnection(DatabasePath);
        }
    }
}
