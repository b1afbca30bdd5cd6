using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using WELTANEX.Mobile.Application.Exceptions;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Services;
using WELTANEX.Mobile.Application.Utilities;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Models;

namespace WELTANEX.Mobile.Application.ViewModels.DocumentTree
{
    /// <summary>
    /// Tree row for a document. Opening it shows the file in the PDF or image viewer when the
    /// extension has one, otherwise (or on request) in the device's external viewer.
    /// </summary>
    public class EntitySummaryLineViewModel : DocumentTreeLineViewModel
    {
        private readonly INativeViewerService _nativeViewerService;
        private readonly IUserInteractionService _userInteractionService;
        private readonly IWeltanexDocumentCache _documentCache;
        private readonly ISupportedFileExtensions _supportedExtensions;
        private bool _isDocumentCached;

        /// <summary>
        /// The document shown; the tree's filter reads its extra fields.
        /// </summary>
        internal IEntitySummary _document;

        public EntitySummaryLineViewModel(INativeViewerService nativeViewerService,
            IUserInteractionService userInteractionService,
            IWeltanexDocumentCache documentCache,
            ISupportedFileExtensions supportedExtensions)
        {
            _nativeViewerService = nativeViewerService;
            _userInteractionService = userInteractionService;
            _documentCache = documentCache;
            _supportedExtensions = supportedExtensions;
        }

        /// <summary>
        /// True when the document's file is in the local cache, so it opens offline.
        /// </summary>
        public bool IsDocumentCached { get => _isDocumentCached; set => SetProperty(ref _isDocumentCached, value); }

        public void Initialize(IEntitySummary content, bool isDocumentCached)
        {
            _document = content;

            // Id and ID are both set to the document ID.
            Id = content.ID;
            ID = content.ID;
            Name = content.Name;
            CreatedBy = content.Author;
            Size = FileSizeFormatter.FormatByteSizeWithSuffix(content.Size);
            Description = content.Description;
            DateCreated = content.DateCreated;
            DateModified = content.DateModified;
            Revision = content.RevisionRef;
            EntityType = content.EntityType;
            Icon = SVGResourcePaths.Document;
            IsOverflowVisible = true;
            Status = content.Status;
            Organisation = content.Organisation;
            Author = content.Author;
            DateRevised = content.DateRevised;
            IsDocumentCached = isDocumentCached;
        }

        /// <summary>
        /// Opens the document with the "entity" parameter. An uncached document while offline is
        /// reported instead of opened.
        /// </summary>
        public override async Task NavigateToLine(INavigationService navigation, bool longPressed)
        {
            if (_document == null) throw new InvalidOperationException("EntitySummaryLineViewModel not initialized.");

            if (await _documentCache.AccessWillRaiseNotCachedException((EntitySummaryBase)_document))
            {
                _userInteractionService.ShowAlert("DocumentNotCached", "Information");
                return;
            }

            var parameters = new NavigationParameters
            {
                {"entity", _document}
            };

            // The extension lists are lower case without a dot.
            var extension = _document.Extension?.TrimStart('.').ToLowerInvariant();

            if (!longPressed && _supportedExtensions.GetPdfViewExtensions().Contains(extension))
            {
                await navigation.NavigateAsync("PdfView", parameters);
            }
            else if (!longPressed && _supportedExtensions.GetWebViewExtensions().Contains(extension))
            {
                await navigation.NavigateAsync("FileWebView", parameters);
            }
            else
            {
                // The in-app viewers report a missing file themselves; the device viewer cannot.
                try
                {
                    await _nativeViewerService.OpenDocumentAsync(parameters);
                }
                catch (EmptyFileIdException)
                {
                    _userInteractionService.ShowAlert("EmptyFileId", "Information");
                }
            }
        }
    }
}
