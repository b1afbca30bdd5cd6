/*
 * Gives one shared IFileStatistics, a FileStatistics created on first read of Current.
 */
using System;
using Obratra.Mobile.Storage;

namespace Obratra.Mobile.DocumentCache.Helper {
    public static class CrossFileStatistics {
        /// <summary>
        /// PublicationOnly may run the factory on racing threads, but every caller gets the first
        /// result stored.
        /// </summary>
        static readonly Lazy<IFileStatistics> StatsService = new Lazy<IFileStatistics>(
            CreateFileStatistics,
            System.Threading.LazyThreadSafetyMode.PublicationOnly
        );

        public static IFileStatistics Current {
            get {
                return StatsService.Value;
            }
        }

        private static IFileStatistics CreateFileStatistics() {
            return new FileStatistics();
        }
    }
}
