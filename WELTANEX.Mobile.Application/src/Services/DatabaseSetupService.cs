using Prism;
using Prism.Ioc;
using System;
using CALVINO.DataAccess.Interfaces;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// This class takes care of creating and physically initializing database files,
    /// as well as supplying the ISqliteProvider
    /// </summary>
    public class DatabaseSetupService : IDatabaseSetupService
    {
        /// <summary>
        /// Stores the id of the user that the database was initialized for
        /// </summary>
        private string _currentDatabaseUserId;

        private readonly ISqliteMigrator _migrator;
        public string CurrentDatabaseUserId => _currentDatabaseUserId;


        public DatabaseSetupService(ISqliteMigrator migrator)
        {
            _migrator = migrator;
        }


        private ISqliteProvider _currentProvider;


        public event EventHandler DatabaseReady;

        public ISqliteProvider GetCurrentProvider()
        {
            return _currentProvider;
        }

        public void SetCurrentDatabaseUserId(string userId)
        {
            // Repeating the same id does no work and raises no event.
            if (userId == _currentDatabaseUserId) return;

            _currentDatabaseUserId = userId;

            if (userId != null)
            {
                // Create sqlite provider
                _currentProvider = PrismApplicationBase.Current.Container.Resolve<ISqliteProvider>();
                _migrator.MigrateOrCreate(_currentProvider);
            }
            else
            {
                // Null id means signed out: no provider, but DatabaseReady still fires.
                _currentProvider = null;
            }

            DatabaseReady?.Invoke(this, EventArgs.Empty);
        }

    }
}
