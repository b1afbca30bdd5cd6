/*
 * Boots the Android side of the Xamarin.Forms app and hands it files opened with this app.
 * OnCreate sets up dialogs, licensing, theme, telemetry and image plugins, then builds the shared
 * App with AndroidInitializer's platform services. OnPostCreate reads the launching file's text
 * into that App, skipping paths inside the app's own data directories. Backdoor passes an action
 * string to a container-resolved service.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using FFImageLoading.Forms.Platform;
using Plugin.CurrentActivity;
using Prism;
using Prism.Ioc;
using System.IO;
using Syncfusion.Licensing;
using Obratra.Mobile.Common.ReceivedFiles;
using Obratra.Mobile.Telemetry;
using Xamarin.Forms.Internals;
using IdentityModel.OidcClient.Browser;
using WELTANEX.Mobile.Droid.Platform;
using Obratra.Mobile.Common.Localization;
using Android.Net;
using WELTANEX.Mobile.Application;
using WELTANEX.Mobile.Application.Interfaces;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using WELTANEX.Mobile.Droid.Localization;
using WELTANEX.Mobile.Application.Automation;

namespace WELTANEX.Mobile.Droid
{
    /// <summary>
    /// SingleTask makes links on the vp-weltanex scheme reuse the running activity instead of
    /// stacking a new one.
    /// </summary>
    [Activity(Label = "Obratra For Projects", Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, LaunchMode = LaunchMode.SingleTask)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        DataScheme = "vp-weltanex",
        DataHost = "*",
        Categories = new[] { Android.Content.Intent.CategoryDefault })]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        DataScheme = "file",
        DataMimeType = "*/*",
        Categories = new[] { Android.Content.Intent.CategoryDefault })]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        // Created in OnCreate; OnPostCreate and Backdoor dereference it, so both rely on OnCreate
        // having run first.
        WELTANEX.Mobile.Application.App _application;
        
        protected override void OnCreate(Bundle bundle)
        {
            UserDialogs.Init(this);
            // The tab and toolbar layouts and the theme must be set before base.OnCreate, which
            // builds the activity's views from them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            SyncfusionLicenseProvider.RegisterLicense(LicenseKeys.SyncFusionLicense);
            SetTheme(Resource.Style.MainTheme);
            base.OnCreate(bundle);

            CrossTelemetry.Current.Initialize(AppCenterSecret);
            CrossCurrentActivity.Current.Init(this, bundle);
            CachedImageRenderer.Init(true);
            // Referencing the SVG image type keeps its assembly in the build even though nothing
            // else here uses it.
            var ignore = typeof(SvgCachedImage);

            // Forms must be initialised before the App is constructed, because the App builds
            // Forms pages and services.
            Xamarin.Forms.Forms.Init(this, bundle);
            _application = new WELTANEX.Mobile.Application.App(new AndroidInitializer());
            LoadApplication(_application);
        }


        // Runs after OnCreate on every start, so the shared app exists when a file opened with
        // this app is handed to it.
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            // A launcher start has no file scheme, so this branch runs only for file links.
            if (this.Intent.Scheme == "file")
            {

                Android.Net.Uri path = this.Intent.Data;

                // Resolving to the canonical path removes ".." segments and symlinks, so a path
                // such as /sdcard/../data/data/pkg/x is checked at its real location.
                string canonicalPath = new Java.IO.File(path.Path).CanonicalPath;
                if (IsInAppDataDirectory(canonicalPath))
                {
                    // Files inside the app's own storage are ignored, and no incoming file is set.
                    return;
                }

                // The whole file is read as text; an unreadable file throws here.
                IncomingFile incomingFile = new IncomingFile()
                {
                    Name = path.LastPathSegment,
                    Content = File.ReadAllText(canonicalPath)
                };

                _application.IncomingFile = incomingFile;
            }
        }

        // Matches against each root with a trailing slash, so with a data dir of /data/user/0/pkg,
        // /data/user/0/pkg2/x gives false while /data/user/0/pkg/x gives true.
        private bool IsInAppDataDirectory(string canonicalPath)
        {
            var dataDirs = new[]
            {
                ApplicationInfo.DataDir,
                Build.VERSION.SdkInt >= BuildVersionCodes.N ? ApplicationInfo.DeviceProtectedDataDir : null
            };
            foreach (var dir in dataDirs)
            {
                if (string.IsNullOrEmpty(dir))
                {
                    continue;
                }
                var root = new Java.IO.File(dir).CanonicalPath.TrimEnd('/') + "/";
                // The second test matches the data directory itself.
                if (canonicalPath.StartsWith(root, System.StringComparison.Ordinal) || canonicalPath + "/" == root)
                {
                    return true;
                }
            }
            return false;
        }

        // Exported so Java code can call it by name; it resolves the service on each call and
        // returns its string result.
        [Java.Interop.Export()]
        public string Backdoor(string action)
        {
            var backdoorService = _application.Container.Resolve<IBackdoorService>();
            return backdoorService.Invoke(action);
        }
         
        static readonly string AppCenterSecret = "<app-center-secret>";
    }

    public class AndroidInitializer : IPlatformInitializer
    {
        /// <summary>
        /// Prism's Register gives a new instance on each resolve.
        /// </summary>
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<ILocalize, Localize>();
            containerRegistry.Register<IBrowser, CustomTabWebView>();
            containerRegistry.Register<INativeViewerService, NativeViewerService>();
            containerRegistry.Register<IBaseUrl, Platform.BaseUrl>();
            containerRegistry.Register<ISupportedFileExtensions, AndroidSupportedFileExtensions>();
            containerRegistry.Register<ISleepModeService, SleepModeService>();
            containerRegistry.Register<IDeviceInfoService, DeviceInfoServiceImplementation>();
            containerRegistry.Register<ICookieCutter, CookieCutter>();
        }
    }
}
