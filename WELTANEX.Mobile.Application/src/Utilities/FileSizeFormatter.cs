using System.Globalization;

namespace WELTANEX.Mobile.Application.Utilities
{
    /// <summary>
    /// Formats byte counts for display.
    /// </summary>
    public static class FileSizeFormatter
    {
        private static readonly string[] Suffixes = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// Turns a byte count such as "1536" into "1.5 KB"; text that is not a number is returned
        /// as it is.
        /// </summary>
        public static string FormatByteSizeWithSuffix(string sizeInBytes)
        {
            if (!long.TryParse(sizeInBytes, NumberStyles.Integer, CultureInfo.InvariantCulture, out var bytes))
            {
                return sizeInBytes;
            }

            double size = bytes;
            int suffix = 0;
            while (size >= 1024 && suffix < Suffixes.Length - 1)
            {
                size /= 1024;
                suffix++;
            }

            return suffix == 0 ? $"{bytes} {Suffixes[0]}" : $"{size:0.#} {Suffixes[suffix]}";
        }
    }
}
