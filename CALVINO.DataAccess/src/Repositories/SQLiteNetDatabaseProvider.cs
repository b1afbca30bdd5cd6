using System;
using System.Linq;
using SimpleMigrations;
using SQLite;
using CALVINO.DataAccess.Models;

namespace CALVINO.DataAccess.Repositories
{
    /// <summary>
    /// Keeps the schema version of a sqlite database in its SchemaVersion table, one row per
    /// version applied; the newest row is the current version.
    /// </summary>
    public class SQLiteNetDatabaseProvider : IDatabaseProvider<SQLiteConnection>
    {
        private readonly SQLiteConnection _connection;

        public SQLiteNetDatabaseProvider(SQLiteConnection connection)
        {
            _connection = connection;
        }

        public SQLiteConnection BeginOperation()
        {
            return _connection;
        }

        /// <summary>
        /// The connection belongs to the caller, which closes it.
        /// </summary>
        public void EndOperation()
        {
        }

        public long EnsurePrerequisitesCreatedAndGetCurrentVersion()
        {
            _connection.CreateTable<SchemaVersion>();

            var latest = _connection.Table<SchemaVersion>().OrderByDescending(x => x.Id).FirstOrDefault();
            return latest == null ? 0 : latest.Version;
        }

        public void UpdateVersion(long oldVersion, long newVersion, string newDescription)
        {
            _connection.Insert(new SchemaVersion
            {
                Version = newVersion,
                AppliedOn = DateTime.UtcNow,
                Description = newDescription
            });
        }
    }
}
