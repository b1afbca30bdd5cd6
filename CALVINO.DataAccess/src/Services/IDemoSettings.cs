/*
 * Declares demo settings: a demo-mode flag, plus offline mode and last navigation URI.
 */
namespace CALVINO.DataAccess.Services
{
    public interface IDemoSettings
    {
        bool OfflineMode { get; set; }

        bool IsDemoMode { get; set; }

        string LastNavigationUri { get; set; }
    }
}
