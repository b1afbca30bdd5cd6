// Stand-in for WELTANEX.Mobile.Droid's AndroidInitializer (MainActivity.cs): registers this machine's versions
// of the device services.
using IdentityModel.OidcClient.Browser;
using Obratra.Mobile.Common.Localization;
using Prism;
using Prism.Ioc;
using WELTANEX.Mobile.Application.Interfaces;

namespace DeviceHost
{
    public class DesktopInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<ILocalize, Localize>();
            containerRegistry.Register<IBrowser, HeadlessBrowser>();
            containerRegistry.Register<INativeViewerService, NativeViewerService>();
            containerRegistry.Register<IBaseUrl, BaseUrl>();
            containerRegistry.Register<ISupportedFileExtensions, DesktopSupportedFileExtensions>();
            containerRegistry.Register<ISleepModeService, SleepModeService>();
            containerRegistry.Register<IDeviceInfoService, DeviceInfoService>();
            containerRegistry.Register<ICookieCutter, CookieCutter>();
        }
    }
}
