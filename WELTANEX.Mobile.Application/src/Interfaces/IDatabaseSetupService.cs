using System;
using CALVINO.DataAccess.Interfaces;
using WELTANEX.Mobile.Application.Services;

namespace WELTANEX.Mobile.Application.Interfaces
{
    /// <summary>
    /// Allows us to standardize the way we work with databases per user. The pattern is that the application is
    /// stable and can easily work on the caches of all users on the device.
    /// When the mobile device has no connectivity, when the user logs in they are immediately set up with the
    /// local database
    /// However, when the user is connected to the web, they may choose local or remote.
    /// The database started and changed here determines how and where the application works.
    /// </summary>
    public interface IDatabaseSetupService
    {
        /// <summary>
        /// Allows us to get the id of the current database provider.  Null if the database is not ready for the user
        /// </summary>
        string CurrentDatabaseUserId { get; }

        /// <summary>
        /// Allows us to set the current database user.  This allows us to switch the
        /// " database we are working with to a different database. 
        /// A side effect is that this will update the CurrentDatabaseProvider
        /// and trigger the DatabaseReady event
        /// </summary>
        /// <param name="userId"></param>
        void SetCurrentDatabaseUserId(string userId);

        /// <summary>
        /// Allows us to get the current database provider. 
        /// Note that this should be set by the caller rather than this service
        /// This allows the IContainerService or consumer to determine
        /// where network and local data co-exist, and where there is priority to surface that data.
        /// This component as a "Database Connection Pool", and not the location in which logic for determining
        /// that data.
        /// </summary>
        ISqliteProvider GetCurrentProvider();

        /// <summary>
        /// When the application is ready to work with a user/provider pair
        /// this event occurs.  You must subscribe BEFORE calling SetCurrentDatabaseUserId
        /// </summary>
        event EventHandler DatabaseReady;
    }
}
