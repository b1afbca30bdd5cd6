// Stand-in for WELTANEX.Mobile.Droid's MainActivity: starts the shared app as its OnCreate does (telemetry first, then
// new App(initializer), then the platform starts it) and offers the Backdoor that UI test tooling calls.
using FFImageLoading.Svg.Forms;
using Obratra.Mobile.Telemetry;
using Prism.Ioc;
using WELTANEX.Mobile.Application.Automation;

namespace DeviceHost
{
    public class MainActivity
    {
        WELTANEX.Mobile.Application.App _application;

        public WELTANEX.Mobile.Application.App Application => _application;

        /// <summary>
        /// Runs on the UI thread once the platform is installed (Forms.Init).
        /// </summary>
        public void OnCreate()
        {
            CrossTelemetry.Current.Initialize(AppCenterSecret);
            // Keeps the SVG image type loaded, so XAML can resolve it.
            var ignore = typeof(SvgCachedImage);

            _application = new WELTANEX.Mobile.Application.App(new DesktopInitializer());
            // LoadApplication: the platform shows the MainPage and starts the app.
            _application.SendStart();
        }

        public string Backdoor(string action)
        {
            var backdoorService = _application.Container.Resolve<IBackdoorService>();
            var retVal = backdoorService.Invoke(action);
            return retVal;
        }

        static readonly string AppCenterSecret = "<app-center-secret>";
    }
}
