/*
 * Brings the SQLite schema up to the latest migration found in this assembly. A fresh database at
 * recorded version 0 gets its tables created directly and is then baselined at the latest version,
 * so no migration runs on it. An existing database runs each pending migration in order. A failure
 * closes the connection, waits 50 ms and retries, up to three times, then rethrows.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using SimpleMigrations;
using CALVINO.DataAccess.Repositories.PersistenceModels;
using CALVINO.DataAccess.Interfaces;
using SQLite;
using CALVINO.DataAccess.Models;

namespace CALVINO.DataAccess.Repositories
{
    public class SqliteMigrator : ISqliteMigrator
    {
        public void MigrateOrCreate(ISqliteProvider provider)
        {
            MigrateOrCreateWithRetries(provider, 3);
        }

        private static void MigrateOrCreateWithRetries(ISqliteProvider provider, int maxRetries)
        {
            var conn = provider.GetConnection();

            try
            {
                var migrator = GetMigrator(conn);
                if (DoesNeedMigration(migrator))
                {
                    if (IsDatabaseEmpty(migrator))
                    {
                        CreateTables(conn);
                        // Baseline records the latest version without running any Up, so
                        // CreateTables must already produce every table and column that the
                        // migrations would add.
                        migrator.Baseline(migrator.LatestMigration.Version);
                    }
                    else
                    {
                        migrator.MigrateToLatest();
                    }
                }

                // The connection is closed on both the success and the failure path, and each
                // attempt asks the provider for a connection again.
                conn.Close();
            }
            catch (Exception)
            {
                conn.Close();
                Task.Delay(50).Wait();

                // Example: a failure with maxRetries 3 recurses with 2, then 1, then 0; a failure
                // at 0 rethrows that attempt's exception.
                if (maxRetries > 0) MigrateOrCreateWithRetries(provider, maxRetries - 1);
                else throw;

            }
        }

        private static SimpleMigrator<SQLiteConnection, SQLiteNetMigration> GetMigrator(SQLiteConnection conn)
        {
            var databaseProvider = new SQLiteNetDatabaseProvider(conn);
            // Scans this assembly for migration classes; Load then reads the recorded version from
            // the database.
            var migrator = new SimpleMigrator<SQLiteConnection, SQLiteNetMigration>(typeof(SqliteMigrator).GetTypeInfo().Assembly, databaseProvider, null);
            migrator.Load();
            return migrator;
        }


        private static bool IsDatabaseEmpty(SimpleMigrator<SQLiteConnection, SQLiteNetMigration> migrator)
        {
            return migrator.CurrentMigration.Version == 0;
        }


        private static bool DoesNeedMigration(SimpleMigrator<SQLiteConnection, SQLiteNetMigration> migrator)
        {
            return migrator.CurrentMigration.Version < migrator.LatestMigration.Version;
        }


        private static void CreateTables(SQLiteConnection conn)
        {
            conn.CreateTable<CachedPrimaryFile>();
            conn.CreateTable<DocumentSummary>();
            conn.CreateTable<Container>();
            conn.CreateTable<UserProfileModel>();
            conn.CreateTable<Attachment>();
            conn.CreateTable<Favourites>();
        }
    }
}
