/*
 * Hands out SQLite connections for whichever user IDatabaseSetupService names at the moment of
 * each call, building a new SqliteProvider whenever that user id differs from the one it was built
 * for. Both connection methods go through the locked Provider getter, so the id check and the swap
 * happen together.
 */
using SQLite;
using CALVINO.DataAccess.Interfaces;
using CALVINO.DataAccess.Repositories;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// The database of the user IDatabaseSetupService is set to, looked up at each use: repositories
    /// made before a sign-in work on the signed-in user's database.
    /// </summary>
    public class CurrentUserSqliteProvider : ISqliteProvider
    {
        private readonly IDatabaseSetupService _databaseSetupService;
        private readonly object _sync = new object();
        private string _userId;
        private SqliteProvider _provider;

        public CurrentUserSqliteProvider(IDatabaseSetupService databaseSetupService)
        {
            _databaseSetupService = databaseSetupService;
        }

        private SqliteProvider Provider
        {
            get
            {
                lock (_sync)
                {
                    var userId = _databaseSetupService.CurrentDatabaseUserId;
                    // A different id, null included, builds a new provider. String != is ordinal,
                    // so ids that differ only in letter case count as different users.
                    if (_provider == null || _userId != userId)
                    {
                        _provider = new SqliteProvider(userId);
                        _userId = userId;
                    }
                    return _provider;
                }
            }
        }

        public SQLiteAsyncConnection GetAsyncConnection()
        {
            return Provider.GetAsyncConnection();
        }

        public SQLiteConnection GetConnection()
        {
            return Provider.GetConnection();
        }
    }
}
