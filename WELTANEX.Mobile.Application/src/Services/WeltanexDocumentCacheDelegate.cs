using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.DataAccess.Services;
using Obratra.Mobile.DocumentCache;
using WELTANEX.Mobile.Application.Exceptions;
using WELTANEX.Mobile.Application.Models;
using Xamarin.Essentials;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Fetches a document's file from the server's revision library, into the DocumentCache folder
    /// of the app's data folder.
    /// </summary>
    public class WeltanexDocumentCacheDelegate : IDocumentCacheDelegate<WeltanexDocument>
    {
        private readonly IDocumentDataService _documentDataService;
        private readonly ICommonSettings _commonSettings;

        public WeltanexDocumentCacheDelegate(IDocumentDataService documentDataService, ICommonSettings commonSettings)
        {
            _documentDataService = documentDataService;
            _commonSettings = commonSettings;
        }

        /// <summary>
        /// Offline as the rest of the app counts it: offline mode set or no network access.
        /// </summary>
        public bool IsOffline()
        {
            return _commonSettings.OfflineMode || Connectivity.NetworkAccess == NetworkAccess.None;
        }

        public async Task<Stream> GetDocumentStreamAsync(WeltanexDocument document)
        {
            if (document.FileId == Guid.Empty) throw new EmptyFileIdException();

            return await _documentDataService.RevisionFile(document.DocumentContainerId, document.RevisionId, document.CurrentContextID, document.FileId, CancellationToken.None);
        }

        public string GetCacheFolderPath()
        {
            return Path.Combine(FileSystem.AppDataDirectory, "DocumentCache");
        }
    }
}
