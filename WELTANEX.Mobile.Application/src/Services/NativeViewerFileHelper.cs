using System.Threading.Tasks;
using CALVINO.Core.Models;
using Prism.Navigation;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// The file a native viewer opens is the document cache's copy of the "entity" parameter's file.
    /// </summary>
    public class NativeViewerFileHelper : INativeViewerFileHelper
    {
        private readonly IWeltanexDocumentCache _documentCache;

        public NativeViewerFileHelper(IWeltanexDocumentCache documentCache)
        {
            _documentCache = documentCache;
        }

        public async Task<string> PrepareFileForOpeningAsync(INavigationParameters parameters)
        {
            var entity = (EntitySummaryBase)parameters["entity"];
            return await _documentCache.GetFilePathAsync(entity);
        }
    }
}
