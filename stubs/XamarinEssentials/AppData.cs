// Stand-in for Xamarin.Essentials: where the app keeps its data on this machine. Preferences
// and the app's databases live in one folder: WELTANEX_DATA_DIR if set, otherwise
// <LocalApplicationData>/WELTANEX.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>Read on every call, so a changed WELTANEX_DATA_DIR takes effect at once.</summary>
        public static string AppDataDirectory
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("WELTANEX_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WELTANEX");

                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
