/*
 * Shows one cached document. On navigation it takes the entity from the parameters, asks the
 * document cache for the entity's local file path and exposes that path as CurrentImage; if the
 * lookup fails, it sets a translated StatusMessage instead. Html backs a computed web view source.
 * Closing deletes a temporary HTML file named after the document's file ID, on UWP only, and then
 * navigates back. The loading overlay stays up for the whole load and is hidden whether or not the
 * load succeeds.
 */
using Prism.Navigation;
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Input;
using WELTANEX.Mobile.Application.Exceptions;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Localization;
using WELTANEX.Mobile.Application.Models;
using WELTANEX.Mobile.Application.Services;
using WELTANEX.Mobile.Application.Utilities;
using CALVINO.Core.Models;
using Obratra.Mobile.Telemetry;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.ViewModels
{
    public class FileWebViewViewModel : PageViewModel
    {
        private readonly WeltanexDocumentCache _weltanexDocumentCache;
        private ILocalFileService _localFileService;
        /// <summary>
        /// Holds the document from the latest load. It is reassigned only when the parameters carry
        /// an entity key, and DeleteTempFile reads its FileID.
        /// </summary>
        EntitySummaryBase _document;
        INavigationService _navigation;
        IUserInteractionService _userInteractionService;

        private string _DocumentName;
        private string _Html;
        private string _HtmlFilename;
        private string _StatusMessage;
        private string _currentImage;

        public string DocumentName
        {
            get => _DocumentName;
            set
            {
                if (string.Equals(_DocumentName, value, StringComparison.Ordinal)) return;
                _DocumentName = value;
                OnPropertyChanged(nameof(DocumentName));
            }
        }

        public string Html
        {
            get => _Html;
            set
            {
                if (string.Equals(_Html, value, StringComparison.Ordinal)) return;
                _Html = value;
                // WebViewSource is computed from Html, so a change to Html must also announce
                // WebViewSource; otherwise the web view would keep showing the old content.
                OnPropertyChanged(nameof(WebViewSource));
                OnPropertyChanged(nameof(Html));
            }
        }

        public string HtmlFileName
        {
            get => _HtmlFilename;
            set
            {
                if (string.Equals(_HtmlFilename, value, StringComparison.Ordinal)) return;
                _HtmlFilename = value;
                OnPropertyChanged(nameof(HtmlFileName));
            }
        }

        public string StatusMessage
        {
            get => _StatusMessage;
            set
            {
                if (string.Equals(_StatusMessage, value, StringComparison.Ordinal)) return;
                _StatusMessage = value;
                OnPropertyChanged(nameof(StatusMessage));
            }
        }

        public string CurrentImage
        {
            get => _currentImage;
            set
            {
                if (string.Equals(_currentImage, value, StringComparison.Ordinal)) return;
                _currentImage = value;
                OnPropertyChanged(nameof(CurrentImage));
            }
        }

        public HtmlWebViewSource WebViewSource
        {
            get
            {
                // A new source object is built on every read, and a null Html becomes an empty
                // string, so the web view always receives a non-null document.
                return new HtmlWebViewSource
                {
                    Html = Html == null ? string.Empty : Html
                };
            }
        }

        public ICommand GoBackCommand { private set; get; }

        public FileWebViewViewModel(
          INavigationService navigationService,
          ILocalFileService localFileService,
          Obratra.Mobile.DocumentCache.IDocumentCache<WeltanexDocument> weltanexDocumentCache,
          IUserInteractionService userInteractionService) : base(navigationService)
        {
            _navigation = navigationService;
            _localFileService = localFileService;
            _weltanexDocumentCache = weltanexDocumentCache as WeltanexDocumentCache;
            _userInteractionService = userInteractionService;
            GoBackCommand = new Command(Close);

        }


        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }


        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            NavParams = parameters;
            await ExecuteAfterNavigate(LoadData);

        }

        public async Task LoadData()
        {
            try
            {
                // This is paired with HideLoading in the finally block below, so the overlay is
                // removed even if the parameter cast or the cache lookup throws.
                _userInteractionService.ShowLoading();

                if (NavParams != null)
                {
                    // Without an entity key, _document keeps its previous value. A repeat
                    // navigation with no entity therefore shows the earlier document, and if no
                    // document was ever set, nothing is loaded.
                    if (NavParams.ContainsKey("entity"))
                        _document = (EntitySummaryBase)NavParams["entity"];
                }

                if (_document != null)
                {
                    // Cache misses and empty file IDs each get their own message, looked up by key
                    // through TranslateExtension. Any other exception is logged to telemetry and
                    // shown as the generic unexpected-error text. The catch clauses must stay
                    // ordered from specific to general.
                    try
                    {
                        DocumentName = $"{_document.Name}";

                        // The cache returns a local path rather than the document's content, and
                        // that path is what CurrentImage exposes.
                        string filePath = await _weltanexDocumentCache.GetFilePathAsync(_document);

                        CurrentImage = filePath;

                    }
                    catch (Obratra.Mobile.DocumentCache.DocumentNotCachedException)
                    {
                        StatusMessage = new TranslateExtension() { Text = "DocumentNotCached" }.ProvideValue(null) as String;
                    }
                    catch (EmptyFileIdException)
                    {
                        StatusMessage = new TranslateExtension() { Text = "EmptyFileId" }.ProvideValue(null) as String;
                    }
                    catch (Exception ex)
                    {
                        Telemetry.TrackException(nameof(LoadData), ex);

                        StatusMessage = AppResources.ErrorUnexpected;
                    }
                }
            }
            finally
            {
                _userInteractionService.HideLoading();
            }
        }

        public void DeleteTempFile()
        {
            try
            {
                // The temporary file is deleted only on the UWP platform. Its name is the
                // document's FileID plus .html, so a FileID of 42 gives 42.html. Any exception
                // from the deletion is discarded, so Close always goes on to navigate back.
                if (Xamarin.Forms.Device.RuntimePlatform.Equals("UWP"))
                {
                    _localFileService.DeleteFile(string.Format("{0}.html", _document.FileID));
                }

            }
            catch { }

        }

        void Close()
        {
            DeleteTempFile();
            // GoBackAsync is not awaited, so Close returns before the navigation finishes.
            _navigation.GoBackAsync();
        }
    }
}
