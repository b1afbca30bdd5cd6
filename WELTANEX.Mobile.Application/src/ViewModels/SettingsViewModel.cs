/*
 * Exposes three connectivity settings for binding and logs navigation to the debug output. Each
 * setting is read from and written straight to CommonSettings, with no copy kept here.
 */
using Prism.Commands;
using System.Diagnostics;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using WELTANEX.Mobile.Application.Interfaces;
using CALVINO.Core.Models;

namespace WELTANEX.Mobile.Application.ViewModels
{
    public class SettingsViewModel : PageViewModel
    {
        public bool UseWifiOnly
        {
            get => CommonSettings.UseWifiOnly;
            set
            {
                // Comparing against the getter means that storing the same value again raises no
                // PropertyChanged. CommonSettings is injected after construction, so these
                // properties cannot be read before then.
                if (UseWifiOnly == value) return;

                CommonSettings.UseWifiOnly = value;
                OnPropertyChanged(nameof(UseWifiOnly));
            }
        }

        public bool DownloadDocumentsWifiOnly
        {
            get => CommonSettings.DownloadDocumentsWifiOnly;
            set
            {
                if (DownloadDocumentsWifiOnly == value) return;

                CommonSettings.DownloadDocumentsWifiOnly = value;
                OnPropertyChanged(nameof(DownloadDocumentsWifiOnly));
            }
        }

        public bool OfflineMode
        {
            get => CommonSettings.OfflineMode;
            set
            {
                if (OfflineMode == value) return;
                
                CommonSettings.OfflineMode = value;
                OnPropertyChanged(nameof(OfflineMode));
            }
        }

        public SettingsViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Replaces the base logging with the same text the base would write for this type.
            Debug.WriteLine("SettingsViewModel: OnNavigatedTo");
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            Debug.WriteLine("SettingsViewModel: OnNavigatedFrom");
        }
    }
}
