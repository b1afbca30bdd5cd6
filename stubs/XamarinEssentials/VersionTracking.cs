// Stand-in for Xamarin.Essentials VersionTracking: the version of the running app, taken from
// the entry assembly unless a host sets it.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        private static string _currentVersion;

        public static string CurrentVersion
        {
            get
            {
                if (_currentVersion == null)
                    _currentVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
                return _currentVersion;
            }
            set { _currentVersion = value; }
        }
    }
}
