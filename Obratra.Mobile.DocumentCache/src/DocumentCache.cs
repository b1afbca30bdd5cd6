using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obratra.Mobile.DocumentCache.Helper;

namespace Obratra.Mobile.DocumentCache
{
    /// <summary>
    /// Keeps one file per document in the delegate's folder, named by FileId and Extension. A read
    /// of an uncached document fetches it through the delegate; later reads are served from disk.
    /// Every read stamps the file's accessed time, and after a fetch the least recently accessed
    /// files are removed until the folder is within DocumentCacheOptions.MaxCacheSizeInBytes.
    /// </summary>
    public class DocumentCache<T> : IDocumentCache<T> where T : Document
    {
        private readonly IDocumentCacheDelegate<T> _documentCacheDelegate;
        private readonly DocumentCacheOptions _options;

        /// <summary>
        /// One fetch at a time, so two reads of the same document do not write the same file.
        /// </summary>
        private readonly SemaphoreSlim _fetchLock = new SemaphoreSlim(1, 1);

        public DocumentCache(IDocumentCacheDelegate<T> documentCacheDelegate, DocumentCacheOptions documentCacheOptions)
        {
            _documentCacheDelegate = documentCacheDelegate;
            _options = documentCacheOptions;
        }

        public async Task<string> GetFilePathAsync(T document)
        {
            return await EnsureCachedAsync(document);
        }

        public async Task<Stream> GetFileStreamAsync(T document)
        {
            var path = await EnsureCachedAsync(document);
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public Task<bool> IsFileCached(T document)
        {
            return Task.FromResult(File.Exists(GetCachedFilePath(document)));
        }

        private string GetCachedFilePath(T document)
        {
            return Path.Combine(Path.GetFullPath(_documentCacheDelegate.GetCacheFolderPath()), document.FileId + "." + document.Extension);
        }

        /// <summary>
        /// Returns the cached file's path, fetching the file first when it is missing, and marks
        /// the file as accessed now.
        /// </summary>
        private async Task<string> EnsureCachedAsync(T document)
        {
            var path = GetCachedFilePath(document);
            if (!File.Exists(path))
            {
                await _fetchLock.WaitAsync();
                try
                {
                    if (!File.Exists(path))
                    {
                        if (_documentCacheDelegate.IsOffline())
                            throw new DocumentNotCachedException($"Document file {document.FileId} is not cached and the device is offline.");

                        await FetchAsync(document, path);
                        await CrossFileStatistics.Current.SetFileAccessedTime(path, DateTime.Now);
                        await TrimCacheAsync(path);
                        return path;
                    }
                }
                finally
                {
                    _fetchLock.Release();
                }
            }
            await CrossFileStatistics.Current.SetFileAccessedTime(path, DateTime.Now);
            return path;
        }

        /// <summary>
        /// Writes to a temporary name first, so a fetch that fails part way leaves no file that
        /// would later count as cached.
        /// </summary>
        private async Task FetchAsync(T document, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var partPath = path + ".part";
            using (var source = await _documentCacheDelegate.GetDocumentStreamAsync(document))
            using (var target = new FileStream(partPath, FileMode.Create, FileAccess.Write))
            {
                await source.CopyToAsync(target);
            }
            File.Move(partPath, path);
        }

        /// <summary>
        /// Removes the least recently accessed files until the folder fits the size bound. The
        /// file just fetched is kept even if it alone exceeds the bound.
        /// </summary>
        private async Task TrimCacheAsync(string keepPath)
        {
            var stats = (await CrossFileStatistics.Current.GetStatsForFilesInFolderAsync(Path.GetDirectoryName(keepPath))).ToList();
            var total = stats.Sum(s => s.Size);
            foreach (var file in stats.Where(s => s.Path != keepPath).OrderBy(s => s.AccessedTime))
            {
                if (total <= _options.MaxCacheSizeInBytes)
                    break;
                File.Delete(file.Path);
                total -= file.Size;
            }
        }
    }
}
