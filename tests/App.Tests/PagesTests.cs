/*
 * Builds the app on the host's UI thread, checks two app-level resources, then binds each page to
 * a view model resolved from the app's Unity container and asserts that the page's content picks
 * up that view model. A listener added to Xamarin.Forms' Log collects Binding warnings while the
 * pages are built and while the UI thread settles. Any collected message fails the test. The
 * listener is removed in finally so it cannot collect warnings from other tests. Afterwards every
 * icon path named by SVGResourcePaths, ContainerHelper and BreadcrumbViewModel must exist as a
 * manifest resource of the app assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CALVINO.Core.Models;
using DeviceHost;
using Obratra.Mobile.Common.Converters;
using Prism.Navigation;
using Unity;
using Unity.Resolution;
using WELTANEX.Mobile.Application.Automation;
using WELTANEX.Mobile.Application.Frame;
using WELTANEX.Mobile.Application.Resources;
using WELTANEX.Mobile.Application.Utilities;
using WELTANEX.Mobile.Application.ViewModels;
using WELTANEX.Mobile.Application.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

// The tests share Application.Current and the one UI thread, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    public class PagesTests
    {
        /// <summary>
        /// Builds the application with a DesktopInitializer passed to the base constructor, so the
        /// test can create the app without extra setup.
        /// </summary>
        sealed class PagesApp : WELTANEX.Mobile.Application.App
        {
            public PagesApp() : base(new DesktopInitializer())
            {
            }
        }

        /// <summary>
        /// Collects the bindings that name a property their source does not have.
        /// </summary>
        sealed class BindingFailures : LogListener
        {
            public readonly List<string> Messages = new List<string>();

            /// <summary>
            /// Only warnings in the "Binding" category are kept. The lock matters because the test
            /// reads the list from its own thread after the UI work has run.
            /// </summary>
            public override void Warning(string category, string message)
            {
                if (category == "Binding")
                    lock (Messages) Messages.Add(message);
            }
        }

        [Fact]
        public void AppResourcesLoadAndEveryPageBindsToItsViewModel()
        {
            // The host platform is installed before any Forms type is created. The listener is
            // added before the app is built so that warnings raised during construction are caught
            // too.
            HostPlatform.Install();
            var failures = new BindingFailures();
            Log.Listeners.Add(failures);
            try
            {
                // The app and its pages must be created on the UI thread the host owns.
                HostPlatform.Ui.Invoke(() =>
                {
                    var app = new PagesApp();
                    // Shows that the app's resource dictionary loaded: a color is looked up by key
                    // and the converter by type.
                    Assert.Equal(Color.FromHex("#0063A3"), app.Resources["Brimeto-Blue"]);
                    Assert.IsType<StringToVisibilityConverter>(app.Resources["StringToVisibilityConverter"]);

                    // View models are built as Prism builds them for a page, with the page's navigation service.
                    var unity = (IUnityContainer)app.Container.Resolve(typeof(IUnityContainer));
                    // No handler is given, so every call on this fake returns a default value, or
                    // a completed task for methods that return a Task.
                    var navigation = Fake<INavigationService>.Create();
                    // Resolves the view model with the fake overriding INavigationService, sets it
                    // as the page's context, and checks that it reaches the page's content. For a
                    // MasterDetailPage the checked content is that of its Master, which must be a
                    // ContentPage. Any other page must itself be a ContentPage, or the cast
                    // throws.
                    object Bind(Page page, Type viewModelType)
                    {
                        var viewModel = unity.Resolve(viewModelType, new DependencyOverride(typeof(INavigationService), navigation));
                        page.BindingContext = viewModel;
                        var content = page is MasterDetailPage frame ? ((ContentPage)frame.Master).Content : ((ContentPage)page).Content;
                        Assert.Same(viewModel, content.BindingContext);
                        return viewModel;
                    }

                    Bind(new MainPage(), typeof(MainPageViewModel));
                    Bind(new WelcomeView(), typeof(WelcomeViewModel));
                    var login = new Login();
                    // The LoginViewModel's View must refer back to the same Login page it was
                    // bound to.
                    Assert.Same(login, ((LoginViewModel)Bind(login, typeof(LoginViewModel))).View);
                    Bind(new Licence(), typeof(LicenceViewModel));
                    Bind(new DocumentTreePhone(), typeof(DocumentTreeViewModel));
                    Bind(new ChangeEnterprise(), typeof(ChangeEnterpriseViewModel));
                    Bind(new Favourites(), typeof(FavouritesViewModel));
                    Bind(new Preferences(), typeof(SettingsViewModel));
                    Bind(new About(), typeof(AboutViewModel));
                    Bind(new DebugView(), typeof(DebugViewModel));
                    Bind(new DocumentDetails(), typeof(DocumentDetailsViewModel));
                    Bind(new PdfView(), typeof(PdfViewViewModel));
                    Bind(new FileWebView(), typeof(FileWebViewViewModel));
                });
                // Binding warnings can come from work still queued on the UI thread, so the test
                // waits for it to settle (200 ms quiet, 20 s at most) before reading the failures.
                HostPlatform.Ui.WaitForIdle(TimeSpan.FromMilliseconds(200), TimeSpan.FromSeconds(20));
                Assert.Empty(failures.Messages);
            }
            finally
            {
                Log.Listeners.Remove(failures);
            }

            // Every icon path the code names is an embedded resource, and the resx files sit under the names their
            // ResourceManagers read.
            var app = typeof(SVGResourcePaths).Assembly;
            // Gathers paths from three places: every public static field of SVGResourcePaths, the
            // icon for each ContainerType value, and the breadcrumb chevron for three flag pairs.
            // Those pairs are (true, false), (false, true) and, from the Append, (false, false).
            var paths = typeof(SVGResourcePaths).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => (string)f.GetValue(null))
                .Concat(Enum.GetValues(typeof(ContainerType)).Cast<ContainerType>().Select(ContainerHelper.GetIconFilenameForContainerType))
                .Concat(new[] { true, false }.Select(final => new BreadcrumbViewModel(null, final, !final).IconChevron))
                .Append(new BreadcrumbViewModel(null, false, false).IconChevron);
            Assert.All(paths, path => Assert.NotNull(app.GetManifestResourceStream(path.Substring("resource://".Length))));
            // The automation id constant must keep exactly this value.
            Assert.Equal("LoginButton", AutomationIds.LoginButton);
        }
    }
}
