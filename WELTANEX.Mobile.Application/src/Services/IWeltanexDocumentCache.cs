using System.IO;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Per-entity file cache. Callers should check IsFileCached or
    /// AccessWillRaiseNotCachedException before opening a stream, so that uncached files do not
    /// raise errors.
    /// </summary>
    public interface IWeltanexDocumentCache
    {
        /// <summary>
        /// Gets the full path to the given entity
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        Task<string> GetFilePathAsync(EntitySummaryBase entity);

        /// <summary>
        /// Gets a FileStream to the given entity's file
        /// </summary>
        /// <param name="entity"></param>
        Task<Stream> GetFileStreamAsync(EntitySummaryBase entity);

        /// <summary>
        /// Returns true if the file for the given entity exists in the document cache.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        Task<bool> IsFileCached(EntitySummaryBase entity);

        /// <summary>
        /// Returns true if the cache will cause some form of exception if we try to access it. 
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        Task<bool> AccessWillRaiseNotCachedException(EntitySummaryBase entity);
    }

}
