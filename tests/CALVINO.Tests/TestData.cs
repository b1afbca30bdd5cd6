using System;
using System.IO;
using CALVINO.DataAccess.Repositories;

namespace CALVINO.Tests
{
    /// <summary>
    /// All tests share one app data folder (preferences and databases); each test gets a user id,
    /// and so a database, of its own.
    /// </summary>
    static class TestData
    {
        static TestData()
        {
            Environment.SetEnvironmentVariable("WELTANEX_DATA_DIR", Path.Combine(Path.GetTempPath(), "calvino-tests-" + Guid.NewGuid().ToString("N")));
        }

        public static SqliteProvider NewUserDatabase() => new SqliteProvider("user-" + Guid.NewGuid().ToString("N"));
    }
}
