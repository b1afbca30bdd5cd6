/*
 * Declares shared user settings: Wi-Fi-only flags for general use and for document downloads,
 * offline mode, the last navigation URI, and a read-only version number.
 */
namespace CALVINO.DataAccess.Services
{
    public interface ICommonSettings
    {
        bool UseWifiOnly { get; set; }

        bool DownloadDocumentsWifiOnly { get; set; }

        bool OfflineMode { get; set; }

        string VersionNumber { get; }

        string LastNavigationUri { get; set; }
    }
}
