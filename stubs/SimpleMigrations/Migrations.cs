// Stand-in for the Simple.Migrations library: the migration contracts (IMigration, the run data
// handed to a migration, the Migration attribute, the logger and database provider interfaces).
using System;

namespace SimpleMigrations
{
    public enum MigrationDirection
    {
        Up,
        Down
    }

    /// <summary>
    /// Marks a class as the migration to the given schema version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class MigrationAttribute : Attribute
    {
        public MigrationAttribute(long version, string description = null)
        {
            Version = version;
            Description = description;
        }

        public long Version { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// Receives the SQL a migration runs.
    /// </summary>
    public interface IMigrationLogger
    {
        void LogSql(string message);
    }

    /// <summary>
    /// Logger given to the migrator; it is handed to every migration it runs.
    /// </summary>
    public interface ILogger : IMigrationLogger
    {
    }

    /// <summary>
    /// What a migration is run with: the connection, the logger and the direction to take.
    /// </summary>
    public class MigrationRunData<TConnection>
    {
        public MigrationRunData(TConnection connection, IMigrationLogger logger, MigrationDirection direction)
        {
            Connection = connection;
            Logger = logger;
            Direction = direction;
        }

        public TConnection Connection { get; private set; }

        public IMigrationLogger Logger { get; private set; }

        public MigrationDirection Direction { get; private set; }
    }

    public interface IMigration<TConnection>
    {
        void RunMigration(MigrationRunData<TConnection> data);
    }

    /// <summary>
    /// Keeps the schema version of a database and hands out its connection.
    /// </summary>
    public interface IDatabaseProvider<TConnection>
    {
        /// <summary>Creates the version store if needed and returns the version recorded last (0 if none).</summary>
        long EnsurePrerequisitesCreatedAndGetCurrentVersion();

        /// <summary>The connection migrations run on, until EndOperation.</summary>
        TConnection BeginOperation();

        void EndOperation();

        /// <summary>Records that the database moved from oldVersion to newVersion.</summary>
        void UpdateVersion(long oldVersion, long newVersion, string newDescription);
    }

    /// <summary>
    /// A migration found in the assembly: its version, description and class.
    /// </summary>
    public class MigrationData
    {
        public MigrationData(long version, string description, Type type)
        {
            Version = version;
            Description = description;
            Type = type;
        }

        public long Version { get; private set; }

        public string Description { get; private set; }

        /// <summary>Null for version 0, the empty schema.</summary>
        public Type Type { get; private set; }
    }
}
