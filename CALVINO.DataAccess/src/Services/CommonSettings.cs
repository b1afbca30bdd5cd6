/*
 * Exposes app settings as typed properties, each read from and written to an injected
 * IAppSettingsService under a fixed string key. Getters return false or an empty string when
 * nothing is stored, and setters save straight away, so nothing is cached in this class; the
 * version number instead comes from Xamarin.Essentials version tracking.
 */
using CALVINO.Core.Services;
using Xamarin.Essentials;

namespace CALVINO.DataAccess.Services
{
    /// <summary>
    /// One instance serves all three interfaces, so each of them sees the same stored values.
    /// </summary>
    public class CommonSettings : ICommonSettings, IDemoSettings, IEnvironmentSettings
    {
        public CommonSettings(IAppSettingsService settings)
        {
            _settings = settings;
        }

        private readonly IAppSettingsService _settings;

        /// <summary>
        /// These key strings identify persisted values, so renaming one leaves previously saved
        /// values under the old name.
        /// </summary>
        private const string UseWifiOnlyKey = "UseWifiOnly";

        private const string DownloadDocumentsWifiOnlyKey = "DownloadDocumentsWifiOnly";

        private const string OfflineModeKey = "OfflineMode";

        private const string LastNavigationUriKey = "LastNavigationUri";

        private const string IsDemoModeKey = "IsDemoMode";

        private const string MostRecentEnvironmentKeyKey = "MostRecentEnvironmentKey";

        public bool UseWifiOnly {
            get => _settings.GetValueOrDefault(UseWifiOnlyKey, false);
            set => _settings.SaveAppSetting(UseWifiOnlyKey, value);
        }

        public bool DownloadDocumentsWifiOnly
        {
            get => _settings.GetValueOrDefault(DownloadDocumentsWifiOnlyKey, false);
            set => _settings.SaveAppSetting(DownloadDocumentsWifiOnlyKey, value);
        }

        public bool OfflineMode
        {
            get => _settings.GetValueOrDefault(OfflineModeKey, false);
            set => _settings.SaveAppSetting(OfflineModeKey, value);
        }

        public string VersionNumber => VersionTracking.CurrentVersion;

        public string LastNavigationUri
        {
            // Yields an empty string, not null, before any navigation has been saved.
            get => _settings.GetValueOrDefault(LastNavigationUriKey, string.Empty);
            set => _settings.SaveAppSetting(LastNavigationUriKey, value);
        }

        public bool IsDemoMode
        {
            get => _settings.GetValueOrDefault(IsDemoModeKey, false);
            set => _settings.SaveAppSetting(IsDemoModeKey, value);
        }

        public string MostRecentEnvironmentKey
        {
            // Stays empty until an environment key has been saved.
            get => _settings.GetValueOrDefault(MostRecentEnvironmentKeyKey, string.Empty);
            set => _settings.SaveAppSetting(MostRecentEnvironmentKeyKey, value);
        }
    }
}
