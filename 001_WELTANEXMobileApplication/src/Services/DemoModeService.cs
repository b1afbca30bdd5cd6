using CALVINO.DataAccess.Services;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Demo mode is the IsDemoMode setting, so it is kept across restarts.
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
        }

        public void EndDemoMode()
        {
            _demoSettings.IsDemoMode = false;
        }
    }
}
