/*
 * An environment with the key "demo". Switching to it starts demo mode through the injected
 * service; it holds no other state.
 */
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    public class DemoEnvironment : IEnvironment
    {
        private readonly IDemoModeService _demoModeService;

        public DemoEnvironment(IDemoModeService demoModeService)
        {
            _demoModeService = demoModeService;
        }

        public string Key => "demo";

        public string HumanFriendlyName => "Demo";

        public void SwitchTo()
        {
            _demoModeService.BeginDemoMode();
        }
    }
}
