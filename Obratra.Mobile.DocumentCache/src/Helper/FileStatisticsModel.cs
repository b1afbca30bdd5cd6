using System;

namespace Obratra.Mobile.DocumentCache.Helper {
    /// <summary>
    /// Times are local times as read from FileInfo, not UTC.
    /// </summary>
    public class FileStatisticsModel {
        /// <summary>
        /// Path
        /// </summary>
        /// <value>The path.</value>
        public string Path { get; set; }
        /// <summary>
        /// Extension
        /// </summary>
        /// <value>The extension.</value>
        public string Extension { get; set; }
        /// <summary>
        /// Size
        /// </summary>
        /// <value>The size.</value>
        public long Size { get; set; }
        /// <summary>
        /// Modified time
        /// </summary>
        /// <value>The modified time.</value>
        public DateTime ModifiedTime { get; set; }
        /// <summary>
        /// Accessed time
        /// </summary>
        /// <value>The accessed time.</value>
        public DateTime AccessedTime { get; set; }
    }
}
