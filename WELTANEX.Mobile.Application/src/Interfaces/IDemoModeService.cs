using CALVINO.DataAccess.Interfaces;
using WELTANEX.Mobile.Application.Services;

namespace WELTANEX.Mobile.Application.Interfaces
{
    /// <summary>
    /// Allows us to specify that the user needs to see the database with no network connection.
    /// This allows reviews dev, and other scenarios to have predictable data.
    /// </summary>
    public interface IDemoModeService
    {
        /// <summary>
        /// Allows us to see if we are in demo mode, can be used by 
        /// views or the DatabaseSetupService.  Can be set the BeginDemoMode
        /// and EndDemoMode
        /// </summary>
        bool IsDemoMode { get; }

        /// <summary>
        /// Allows us to set a demo mode that can be used by net or local
        /// in offline situation
        /// </summary>
        void BeginDemoMode();

        /// <summary>
        /// Ends the demo mode.
        /// </summary>
        void EndDemoMode();
    }
}
