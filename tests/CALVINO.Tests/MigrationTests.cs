/*
 * Checks that SqliteMigrator.MigrateOrCreate brings a per-test SQLite user database to schema
 * version 4, whether the database starts empty or already has SchemaVersion rows. Each test gets
 * its own database from TestData.NewUserDatabase. Some tests first build an older schema by hand
 * with raw SQL and record its version. The test then runs the migrator and inspects the recorded
 * versions and table columns through two helpers. The expected lists show two cases: a new
 * database gets a single baseline row, and an older one gets one row per migration applied.
 */
using System.Linq;
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Repositories;
using Xunit;

namespace CALVINO.Tests
{
    public class MigrationTests
    {
        /// <summary>
        /// Versions are ordered by row Id, so the array can be compared in sequence against
        /// expected lists such as {1, 2, 3, 4}.
        /// </summary>
        static long[] Versions(SqliteProvider provider)
        {
            using (var conn = provider.GetConnection())
                return conn.Table<SchemaVersion>().OrderBy(x => x.Id).ToList().Select(x => x.Version).ToArray();
        }

        /// <summary>
        /// Returns the column names of a table; the tests use NotEmpty on this result as the check
        /// that the table exists.
        /// </summary>
        static string[] Columns(SqliteProvider provider, string table)
        {
            using (var conn = provider.GetConnection())
                return conn.GetTableInfo(table).Select(x => x.Name).ToArray();
        }

        [Fact]
        public void NewDatabaseIsCreatedAndBaselinedAtLatest()
        {
            var provider = TestData.NewUserDatabase();

            // The second run must change nothing: the versions below are still just {4}, so a
            // database already at the latest version gets no extra row.
            new SqliteMigrator().MigrateOrCreate(provider);
            // A second run finds nothing to do.
            new SqliteMigrator().MigrateOrCreate(provider);

            // A fresh database is recorded at the latest version with one row, not with rows 1 to
            // 4.
            Assert.Equal(new long[] { 4 }, Versions(provider));
            foreach (var table in new[] { "CachedPrimaryFile", "DocumentSummary", "Container", "UserProfileModel", "Attachment", "Favourites" })
                Assert.NotEmpty(Columns(provider, table));
            Assert.Contains("IdToken", Columns(provider, "UserProfileModel"));
        }

        [Fact]
        public void DatabaseAtVersion1MigratesThroughLaterMigrations()
        {
            var provider = TestData.NewUserDatabase();
            using (var conn = provider.GetConnection())
            {
                // The schema as it stood at version 1: no Attachment or Favourites tables, and
                // DocumentSummary and UserProfileModel without the columns added later.
                conn.Execute("CREATE TABLE DocumentSummary (Id varchar(36) primary key not null, ParentId varchar(36), Name varchar collate NOCASE, Author varchar, Size varchar, Description varchar, DateCreated bigint, RevisionRef varchar, Extension varchar, RevisionID varchar(36), FileID varchar(36))");
                // This UserProfileModel lacks IdToken, so a later migration must add it.
                conn.Execute("CREATE TABLE UserProfileModel (ID integer primary key autoincrement not null, UserID varchar, Username varchar)");
                // Only version 1 is recorded, so the migrator must apply 2, 3 and 4 in order,
                // appending one row for each.
                conn.CreateTable<SchemaVersion>();
                conn.Insert(new SchemaVersion { Version = 1, Description = "NoOp" });
            }

            new SqliteMigrator().MigrateOrCreate(provider);

            Assert.Equal(new long[] { 1, 2, 3, 4 }, Versions(provider));
            Assert.NotEmpty(Columns(provider, "Attachment"));
            Assert.NotEmpty(Columns(provider, "Favourites"));
            Assert.Contains("IdToken", Columns(provider, "UserProfileModel"));
            var documentColumns = Columns(provider, "DocumentSummary");
            // These are the DocumentSummary columns added after version 1; each must exist once
            // migration ends.
            foreach (var column in new[] { "DateModified", "Status", "Organisation", "DateRevised" })
                Assert.Contains(column, documentColumns);
        }

        [Fact]
        public void Version4CreatesFavouritesWhenIdTokenIsAlreadyThere()
        {
            var provider = TestData.NewUserDatabase();
            using (var conn = provider.GetConnection())
            {
                // IdToken is already present, and there is no DocumentSummary table. Version 4
                // must still complete and create Favourites.
                conn.Execute("CREATE TABLE UserProfileModel (ID integer primary key autoincrement not null, UserID varchar, IdToken varchar)");
                conn.CreateTable<SchemaVersion>();
                conn.Insert(new SchemaVersion { Version = 3, Description = "UpdateDocumentSummary" });
            }

            new SqliteMigrator().MigrateOrCreate(provider);

            // Version 3 stays the first row and only 4 is appended.
            Assert.Equal(new long[] { 3, 4 }, Versions(provider));
            Assert.NotEmpty(Columns(provider, "Favourites"));
        }
    }
}
