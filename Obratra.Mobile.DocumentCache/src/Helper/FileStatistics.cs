using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using Obratra.Mobile.Storage;

namespace Obratra.Mobile.DocumentCache.Helper {
    /// <summary>
    /// File implementation
    /// </summary>
    internal class FileStatistics : IFileStatistics {
        /// <summary>
        /// Get the stats for path asynchronous.
        /// </summary>
        /// <returns>The stats for path async.</returns>
        /// <param name="path">Path.</param>
        public Task<FileStatisticsModel> GetStatsForPathAsync(string path)
        {
            // Runs synchronously; the task is already completed, so any I/O exception is thrown to
            // the caller rather than stored in the task.
            return Task.FromResult(FileInfoToFileStatisticsModel(new FileInfo(path)));
        }

        /// <summary>
        /// A missing file gives a FileInfo whose Length throws FileNotFoundException, so stats are
        /// only for existing files.
        /// </summary>
        private static FileStatisticsModel FileInfoToFileStatisticsModel(FileInfo fileInfo) {
            return new FileStatisticsModel() {
                Path = fileInfo.FullName,
                ModifiedTime = fileInfo.LastWriteTime,
                AccessedTime = fileInfo.LastAccessTime,
                Size = fileInfo.Length,
                Extension = fileInfo.Extension
            };
        }

        /// <summary>
        /// Sets the file accessed time.
        /// </summary>
        /// <returns>The file accessed time.</returns>
        /// <param name="path">Path.</param>
        /// <param name="accessedTime">Accessed time.</param>
        public Task SetFileAccessedTime(string path, System.DateTime accessedTime)
        {
            // Uses local time; the file must already exist or this throws.
            File.SetLastAccessTime(path, accessedTime);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Gets the stats for files in folder asynchronous.
        /// </summary>
        /// <returns>The stats for files in folder async.</returns>
        /// <param name="path">Path.</param>
        public Task<IEnumerable<FileStatisticsModel>> GetStatsForFilesInFolderAsync(string path) {
            var di = new DirectoryInfo(path);
            // ToList forces the directory listing now, so the returned sequence does not re-read
            // the folder when enumerated again.
            return Task.FromResult(di.EnumerateFiles().Select(FileInfoToFileStatisticsModel).ToList().AsEnumerable());
        }
    }
}
