using System;
using System.Collections.Generic;
using System.Linq;
using CALVINO.DataAccess.Services;
using Prism;
using DeviceHost;
using Prism.Ioc;
using Prism.Navigation;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.ViewModels;
using WELTANEX.Mobile.Application.Views;
using Xamarin.Essentials;
using Xunit;

namespace App.Tests
{
    public class MenuPagesTests
    {
        static T Resolve<T>() => PrismApplicationBase.Current.Container.Resolve<T>();

        static int Favourites() => Resolve<IContainerService>().GetFavouritesAsync().Result.Count;

        static string Switches(Device device) =>
            string.Join(",", device.Screen.Items.Where(i => i.Text.StartsWith("switch: ")).Select(i => i.Text.Substring(8)));

        static void OpenFromMenu(Device device, string entry)
        {
            device.Do("menu");
            device.Do("tap", "row: " + entry);
            device.Settle();
        }

        /// <summary>
        /// Star a folder in the tree: Favourites lists it with its enterprise, site and project, tapping it opens it
        /// in the tree, and the star there removes it and sets it again.
        /// </summary>
        [Fact]
        public void StarredFolderIsListedOpensAndIsRemovedAndSetAgain()
        {
            using (var device = new Device())
            {
                device.SignIn();
                device.Do("tap", "Northwind Construction");
                device.Settle();
                device.Do("tap", "Riverside Site");
                device.Settle();
                device.Do("tap", "Riverside Tower");
                device.Settle();
                device.Do("tap", "favourite_unchecked.svg");

                OpenFromMenu(device, "Favourites");
                Assert.Contains("tap: Drawings | Northwind Construction | Riverside Site | Riverside Tower", device.Screen.Text);

                var screen = device.Do("tap", "tap: Drawings");
                Assert.IsType<DocumentTreePhone>(screen.Page);
                Assert.Contains("label: Drawings", device.Settle().Text);

                OpenFromMenu(device, "Favourites");
                Assert.Contains("favourite_unchecked.svg", device.Do("tap", "favourite_checked.svg").Text);
                Assert.Equal(0, Favourites());
                Assert.Contains("favourite_checked.svg", device.Do("tap", "favourite_unchecked.svg").Text);
                Assert.Equal(1, Favourites());
            }
        }

        /// <summary>
        /// The favourites list and its empty state are set on the UI thread, where the page reads them.
        /// </summary>
        [Fact]
        public void FavouritesAreSetOnTheUiThread()
        {
            using (var device = new Device())
            {
                device.SignIn();
                OpenFromMenu(device, "Favourites");
                var favourites = (FavouritesViewModel)device.Screen.Page.BindingContext;
                var setOffTheUiThread = new List<string>();
                favourites.PropertyChanged += (sender, e) =>
                {
                    if (!HostPlatform.Ui.IsCurrent) setOffTheUiThread.Add(e.PropertyName);
                };
                HostPlatform.Ui.Invoke(() => favourites.OnNavigatedTo(new NavigationParameters()));
                device.Settle();

                Assert.Empty(setOffTheUiThread);
            }
        }

        /// <summary>
        /// Taking the star off in the tree shows the empty star again (the row's trigger alone left the full one).
        /// </summary>
        [Fact]
        public void UnstarringInTheTreeShowsTheEmptyStar()
        {
            using (var device = new Device())
            {
                device.SignIn();
                device.Do("tap", "Northwind Construction");
                device.Settle();
                device.Do("tap", "favourite_unchecked.svg");
                device.Settle();

                Assert.Contains("favourite_unchecked.svg", device.Do("tap", "favourite_checked.svg").Text);
                Assert.Equal(0, Favourites());
            }
        }

        /// <summary>
        /// Documents with no folder kept (Change enterprise was opened, nothing picked) shows Change enterprise again.
        /// </summary>
        [Fact]
        public void DocumentsWithNoFolderKeptShowsChangeEnterprise()
        {
            using (var device = new Device())
            {
                device.SignIn();
                OpenFromMenu(device, "Change enterprise");
                OpenFromMenu(device, "Documents");
                Assert.IsType<ChangeEnterprise>(device.Screen.Page);
                Assert.Contains("row: Northwind Construction", device.Screen.Text);
            }
        }

        /// <summary>
        /// The Preferences switches keep their values when the app is started again.
        /// </summary>
        [Fact]
        public void PreferencesAreKeptAcrossARestart()
        {
            using (var device = new Device(false))
            {
                OpenFromMenu(device, "Preferences");
                Assert.Equal("off,off,off", Switches(device));
                var switches = device.Screen.Items.Where(i => i.Text.StartsWith("switch: ")).Select(i => i.Number).ToList();
                device.Do("tap " + switches[0]);
                device.Do("tap " + switches[2]);

                device.Restart();
                OpenFromMenu(device, "Preferences");
                Assert.IsType<WELTANEX.Mobile.Application.Views.Preferences>(device.Screen.Page);
                Assert.Equal("on,off,on", Switches(device));
            }
        }

        /// <summary>
        /// About shows the app's version, hands its three links to the device's browser and opens the licences page.
        /// </summary>
        [Fact]
        public void AboutShowsTheVersionOpensTheLinksAndTheLicences()
        {
            using (var device = new Device(false))
            {
                OpenFromMenu(device, "About");
                Assert.Contains("label: " + VersionTracking.CurrentVersion, device.Screen.Text);

                device.Do("tap", "Suggestion box");
                Assert.Equal(new Uri("https://feedback.example/"), Launcher.LastOpened);
                device.Do("tap", "Help site");
                Assert.Equal(new Uri("https://help.example/users-guide/mobile"), Launcher.LastOpened);
                device.Do("tap", "Privacy notice");
                Assert.Equal(new Uri("https://privacy.example/data-privacy-center"), Launcher.LastOpened);

                device.Do("tap", "Licences");
                var screen = device.Settle();
                Assert.IsType<Licence>(screen.Page);
                Assert.Contains("licences.html", screen.Text);
                Assert.Contains("Xamarin.Forms (MIT License)", screen.Text);
            }
        }

        /// <summary>
        /// A restart returns to the last container opened; the backdoor ResetApp signs out and resets the settings,
        /// so the next start shows the welcome screen.
        /// </summary>
        [Fact]
        public void RestartResumesAtTheLastContainerAndResetAppSignsOutAndResets()
        {
            using (var device = new Device())
            {
                device.SignIn();
                device.Do("tap", "Northwind Construction");
                device.Settle();
                device.Do("tap", "Riverside Site");
                device.Settle();

                device.Restart();
                var screen = device.Settle();
                Assert.IsType<DocumentTreePhone>(screen.Page);
                Assert.Contains("label: Riverside Site", screen.Text);

                device.Do("backdoor ResetApp");
                device.Settle();
                Assert.Null(Resolve<IAuthenticationService>().GetActiveUserProfileAsync().Result);
                Assert.Equal(string.Empty, Resolve<ICommonSettings>().LastNavigationUri);
                Assert.Equal(string.Empty, Resolve<IEnvironmentSettings>().MostRecentEnvironmentKey);

                Assert.IsType<WelcomeView>(device.Restart().Page);
            }
        }
    }
}
