/*
 * Backs the About page by exposing the app version from shared settings and commands for its
 * links. Three commands pass a fixed web address to the Xamarin.Essentials launcher, and one
 * navigates to the in-app licence page. The navigation hooks only write debug traces.
 */
using System.Windows.Input;
using Prism.Navigation;
using WELTANEX.Mobile.Application.Utilities;
using Obratra.Mobile.Telemetry;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.ViewModels
{
    /// <summary>
    /// About viewmodel
    /// </summary>
    public class AboutViewModel : PageViewModel
    {
        /// <summary>
        /// version number
        /// </summary>
        public string VersionNumber
        {
            // Read from shared settings on every access, so no copy is held here.
            get => CommonSettings.VersionNumber;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService"></param>
        public AboutViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }

		public ICommand SuggestionBoxCommand
		{
			// A new Command is built each time this getter runs.
			get
			{
				return new Command(() =>
				{
					Launcher.OpenAsync(new System.Uri("https://feedback.example/"));
				});
			}
		}

		public ICommand HelpSiteCommand
		{
			get
			{
				return new Command(() =>
				{
					Launcher.OpenAsync(new System.Uri("https://help.example/users-guide/mobile"));
				});
			}
		}

		public ICommand ViewLicencesCommand
		{
			get
			{
				// Stays inside the app, navigating through the base class to the route named
				// Licence.
				return new Command(async () =>
				{
                    await NavigateAsync("Licence", null, true, false);
				});
			}
		}

		public ICommand PrivacyNoteCommand
		{
			get
			{
				return new Command(() =>
				{
					Launcher.OpenAsync(new System.Uri("https://privacy.example/data-privacy-center"));
				});
			}
		}

		/// <summary>
		/// Only writes a trace; the base implementation is not called.
		/// </summary>
		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			System.Diagnostics.Debug.WriteLine("AboutViewModel: OnNavigatedTo");
		}

		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			System.Diagnostics.Debug.WriteLine("AboutViewModel: OnNavigatedFrom");
		}
	}
}
