using System.IO;
using System.Threading.Tasks;

namespace Obratra.Mobile.DocumentCache
{
    /// <summary>
    /// File cache for documents of type T; each document's file is fetched once and then served
    /// from disk.
    /// </summary>
    public interface IDocumentCache<T> where T : Document
    {
        /// <summary>
        /// Path of the cached file, fetching it first if it is not cached.
        /// </summary>
        Task<string> GetFilePathAsync(T document);

        /// <summary>
        /// A read stream over the cached file, fetching it first if it is not cached. The caller
        /// disposes the stream.
        /// </summary>
        Task<Stream> GetFileStreamAsync(T document);

        /// <summary>
        /// Pure lookup; nothing is fetched.
        /// </summary>
        Task<bool> IsFileCached(T document);
    }
}
