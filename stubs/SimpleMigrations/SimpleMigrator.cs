// Stand-in for the Simple.Migrations library: the migrator. It finds the migration classes of an
// assembly by their Migration attribute, reads the database's version through the provider, and
// runs the pending migrations up in version order, recording each version as it is applied.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SimpleMigrations
{
    public class SimpleMigrator<TConnection, TMigrationBase>
        where TMigrationBase : IMigration<TConnection>
    {
        private static readonly MigrationData EmptySchema = new MigrationData(0, "Empty Schema", null);

        private readonly Assembly _migrationsAssembly;
        private readonly IDatabaseProvider<TConnection> _databaseProvider;
        private readonly IMigrationLogger _logger;

        public SimpleMigrator(Assembly migrationsAssembly, IDatabaseProvider<TConnection> databaseProvider, ILogger logger = null)
        {
            _migrationsAssembly = migrationsAssembly;
            _databaseProvider = databaseProvider;
            // Migrations log every statement, so they always get a logger.
            _logger = (IMigrationLogger)logger ?? new NullLogger();
        }

        /// <summary>The migrations found by Load, in version order.</summary>
        private IReadOnlyList<MigrationData> Migrations { get; set; }

        /// <summary>The migration the database is at; version 0 for an empty schema.</summary>
        public MigrationData CurrentMigration { get; private set; }

        /// <summary>The highest migration found; version 0 if there is none.</summary>
        public MigrationData LatestMigration { get; private set; }

        /// <summary>
        /// Finds the migrations (public or not) and reads the database's current version.
        /// </summary>
        public void Load()
        {
            var migrations = new List<MigrationData>();
            foreach (var type in _migrationsAssembly.DefinedTypes)
            {
                if (type.IsAbstract || !typeof(TMigrationBase).GetTypeInfo().IsAssignableFrom(type))
                    continue;

                var attribute = type.GetCustomAttribute<MigrationAttribute>();
                if (attribute == null)
                    continue;

                migrations.Add(new MigrationData(attribute.Version, attribute.Description ?? type.Name, type.AsType()));
            }

            var duplicate = migrations.GroupBy(x => x.Version).FirstOrDefault(x => x.Count() > 1);
            if (duplicate != null)
                throw new InvalidOperationException("More than one migration has version " + duplicate.Key);

            Migrations = migrations.OrderBy(x => x.Version).ToList();
            LatestMigration = Migrations.LastOrDefault() ?? EmptySchema;

            _databaseProvider.BeginOperation();
            try
            {
                var currentVersion = _databaseProvider.EnsurePrerequisitesCreatedAndGetCurrentVersion();
                CurrentMigration = FindMigration(currentVersion);
            }
            finally
            {
                _databaseProvider.EndOperation();
            }
        }

        /// <summary>
        /// Marks an empty database as being at the given version without running any migration,
        /// for a schema that was created at that version directly.
        /// </summary>
        public void Baseline(long version)
        {
            if (CurrentMigration.Version != 0)
                throw new InvalidOperationException("Only an empty database can be baselined; it is at version " + CurrentMigration.Version);

            var migration = Migrations.FirstOrDefault(x => x.Version == version);
            if (migration == null)
                throw new ArgumentException("No migration has version " + version, nameof(version));

            _databaseProvider.BeginOperation();
            try
            {
                _databaseProvider.UpdateVersion(0, migration.Version, migration.Description);
                CurrentMigration = migration;
            }
            finally
            {
                _databaseProvider.EndOperation();
            }
        }

        public void MigrateToLatest()
        {
            var pending = Migrations.Where(x => x.Version > CurrentMigration.Version).ToList();

            foreach (var migration in pending)
            {
                var connection = _databaseProvider.BeginOperation();
                try
                {
                    var instance = (TMigrationBase)Activator.CreateInstance(migration.Type, nonPublic: true);
                    instance.RunMigration(new MigrationRunData<TConnection>(connection, _logger, MigrationDirection.Up));

                    _databaseProvider.UpdateVersion(CurrentMigration.Version, migration.Version, migration.Description);
                    CurrentMigration = migration;
                }
                finally
                {
                    _databaseProvider.EndOperation();
                }
            }
        }

        /// <summary>
        /// A recorded version that no migration has any longer still reports that version.
        /// </summary>
        private MigrationData FindMigration(long version)
        {
            if (version == 0)
                return EmptySchema;

            return Migrations.FirstOrDefault(x => x.Version == version) ?? new MigrationData(version, null, null);
        }

        private class NullLogger : IMigrationLogger
        {
            public void LogSql(string message)
            {
            }
        }
    }
}
