/*
 * Declares two storage contracts. One is a single-file handle that can open, read, write, rename
 * and delete the file, and check whether it exists. The other gets file statistics for a path or
 * for the files in a folder, and sets a file's accessed time.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Obratra.Mobile.DocumentCache.Helper;

namespace Obratra.Mobile.Storage
{
    public interface IFile
    {
        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken token = default(CancellationToken));
        string Path { get; }
        string Name { get; }

        Task DeleteAsync(CancellationToken token = default(CancellationToken));
        Task<string> ReadAllTextAsync(CancellationToken token = default(CancellationToken));
        Task RenameAsync(string fileName, NameCollisionOption nameCollisionOption, CancellationToken token = default(CancellationToken));

        Task WriteAllTextAsync(string text, CancellationToken token = default(CancellationToken));
        /// <summary>
        /// Unlike the other file members, the existence check is synchronous and returns an
        /// ExistenceCheckResult rather than a bool.
        /// </summary>
        ExistenceCheckResult Exists();
    }

    public interface IFileStatistics
    {
        Task<FileStatisticsModel> GetStatsForPathAsync(string path);

        Task<IEnumerable<FileStatisticsModel>> GetStatsForFilesInFolderAsync(string path);

        Task SetFileAccessedTime(string path, DateTime accessedTime);
    }
}
