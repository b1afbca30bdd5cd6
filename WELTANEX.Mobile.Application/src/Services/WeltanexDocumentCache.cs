/*
 * Adapts the shared document cache to the app's entity summaries by building a WeltanexDocument
 * from each one before calling the base cache. File path and stream fetches run inside the sleep
 * mode service's DoWithoutSleepAsync wrapper; the cached-file check does not.
 * AccessWillRaiseNotCachedException combines the delegate's offline flag with the cached check to
 * predict a failed access before it is attempted.
 */
using Obratra.Mobile.DocumentCache;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Models;
using System;
using System.Threading.Tasks;
using System.IO;
using CALVINO.Core.Models;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Document cache keyed on WeltanexDocument; public members take an EntitySummaryBase and
    /// convert it first, so callers never build cache keys themselves.
    /// </summary>
    public class WeltanexDocumentCache : DocumentCache<WeltanexDocument>, IWeltanexDocumentCache
    {
        /// <summary>
        /// The same delegate that was handed to the base cache, kept here so this class can ask
        /// whether the app is offline.
        /// </summary>
        IDocumentCacheDelegate<WeltanexDocument> _delegate;
        private readonly ISleepModeService _sleepModeService;

        public WeltanexDocumentCache(IDocumentCacheDelegate<WeltanexDocument> documentCacheDelegate, DocumentCacheOptions documentCacheOptions, ISleepModeService sleepModeService) : base(documentCacheDelegate, documentCacheOptions)
        {
            _delegate = documentCacheDelegate;
            _sleepModeService = sleepModeService;
        }

        
        public async Task<string> GetFilePathAsync(EntitySummaryBase entity)
        {
            var weltanexDocument = ConvertToWeltanexDocument(entity);
            // The whole awaited base fetch runs inside DoWithoutSleepAsync, so the wrapper covers
            // the full duration of the fetch.
            return await _sleepModeService.DoWithoutSleepAsync<string>(async () => await base.GetFilePathAsync(weltanexDocument));
        } 

        public async Task<Stream> GetFileStreamAsync(EntitySummaryBase entity)
        {
            var weltanexDocument = ConvertToWeltanexDocument(entity);
            return await _sleepModeService.DoWithoutSleepAsync<Stream>(async () => await base.GetFileStreamAsync(weltanexDocument));
        }

        public async Task<bool> IsFileCached(EntitySummaryBase entity)
        {
            var weltanexDocument = ConvertToWeltanexDocument(entity);
            return await base.IsFileCached(weltanexDocument);
        }

        public async Task<bool> AccessWillRaiseNotCachedException(EntitySummaryBase entity)
        {
            // Online, access is predicted to succeed whether or not the file is cached. Offline,
            // the result is true only for an uncached file.
            if (_delegate.IsOffline())
            {
                var cached = await IsFileCached(entity);
                return !cached;
            }
            return false;
        }

        /// <summary>
        /// The TryParse result is ignored, so size stays 0 for null, empty or non-numeric text. For
        /// example, "2048" gives 2048 and "abc" gives 0.
        /// </summary>
        private WeltanexDocument ConvertToWeltanexDocument(CALVINO.Core.Models.EntitySummaryBase entity)
        {
            //Not all control files have a size. Use 0 in this scenario. 
            Int64.TryParse(entity.Size, out var size);

            return new WeltanexDocument
            {
                DocumentContainerId = entity.ID,
                RevisionId = entity.RevisionID,
                FileId = entity.FileID,
                Extension = entity.Extension,
                Size = size,
                ModifiedTime = entity.DateModified,
                CurrentContextID = entity.CurrentContextID
            };
        }

        
    }
}
