using System.IO;
using System.Threading.Tasks;

namespace Obratra.Mobile.DocumentCache
{
    /// <summary>
    /// What the document cache needs from its owner: whether it can fetch, how to fetch a
    /// document's file and where to keep the files.
    /// </summary>
    public interface IDocumentCacheDelegate<T> where T : Document
    {
        bool IsOffline();

        /// <summary>
        /// Fetches the document's file content. The cache reads the stream to its end and disposes
        /// it.
        /// </summary>
        Task<Stream> GetDocumentStreamAsync(T document);

        /// <summary>
        /// Absolute path of the folder the cached files are kept in; it is created when missing.
        /// </summary>
        string GetCacheFolderPath();
    }
}
