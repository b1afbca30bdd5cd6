using CALVINO.DataAccess.Services;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Demo mode is the IsDemoMode setting, so it is kept across restarts. The app treats itself as
    /// offline while in demo mode, so no server is called.
    /// </summary>
    public class DemoModeService : IDemoModeService
    {
        private readonly IDemoSettings _demoSettings;

        public DemoModeService(IDemoSettings demoSettings)
        {
            _demoSettings = demoSettings;
        }

        public bool IsDemoMode => _demoSettings.IsDemoMode;

        public void BeginDemoMode()
        {
            _demoSettings.IsDemoMode = true;
            _demoSettings.OfflineMode = true;
        }

        /// <summary>
        /// Outside demo mode this does nothing, so the user's own offline mode setting stays.
        /// </summary>
        public void EndDemoMode()
        {
            if (!_demoSettings.IsDemoMode) return;

            _demoSettings.IsDemoMode = false;
            _demoSettings.OfflineMode = false;
        }
    }
}
