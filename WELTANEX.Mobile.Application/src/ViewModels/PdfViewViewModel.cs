/*
 * Shows one document in a PDF viewer. On arrival it checks login, then takes the document summary
 * and an optional ready-made stream from the navigation parameters. If no stream was passed, it
 * asks the document cache for one. The stream is exposed through DocumentStream, and DocumentReady
 * tells the view to load it; cache misses and other failures become a localized StatusMessage
 * instead. Close clears the stream and goes back, while leaving the page does not touch the
 * stream.
 */
using Prism;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using WELTANEX.Mobile.Application.Exceptions;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Localization;
using WELTANEX.Mobile.Application.Models;
using WELTANEX.Mobile.Application.Resources;
using WELTANEX.Mobile.Application.Services;
using WELTANEX.Mobile.Application.Utilities;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Services;
using Obratra.Mobile.DocumentCache;
using Obratra.Mobile.Storage;
using Obratra.Mobile.Telemetry;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.ViewModels
{
    public class PdfViewViewModel : PageViewModel
    {
        private readonly WeltanexDocumentCache _weltanexDocumentCache;
        /// <summary>
        /// The first four bytes of a PDF file, checked by IsPdfDocumentStream.
        /// </summary>
        private const string PdfMagicString = "%PDF";
        private EntitySummaryBase _document;
        private ILocalFileService _localFileService;
        private INavigationService _navigation;
        private IUserInteractionService _userInteractionService;
        private string _documentName;
        private Stream _documentStream;
        private string _statusMessage;
        // Make Stream only settable from within view model
        // Helps us keep track of stream when navigating
        // Because disposal of stream in xaml viewer during suspension is not desired
        public Stream DocumentStream
        {
            get => _documentStream;
            private set
            {
                if (Equals(_documentStream, value)) return;
                _documentStream = value;

                OnPropertyChanged(nameof(DocumentStream));
            }
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                if (string.Equals(_statusMessage, value, StringComparison.Ordinal)) return;
                _statusMessage = value;
                OnPropertyChanged(nameof(StatusMessage));
            }
        }

        public string DocumentName
        {
            get => _documentName;
            set
            {
                if (string.Equals(_documentName, value, StringComparison.Ordinal)) return;
                _documentName = value;
                OnPropertyChanged(nameof(DocumentName));
            }
        }

        public ICommand GoBackCommand { get; }

        public PdfViewViewModel(INavigationService navigationService, ILocalFileService localFileService, IDocumentCache<WeltanexDocument> weltanexDocumentCache, IUserInteractionService userInteractionService)
            : base(navigationService)
        {
            _navigation = navigationService;
            _localFileService = localFileService;
            // Null if the injected cache is not a WeltanexDocumentCache, which makes the cache fallback
            // throw, and that exception is reported as unexpected.
            _weltanexDocumentCache = weltanexDocumentCache as WeltanexDocumentCache;
            _userInteractionService = userInteractionService;

            // Close queues its work to the main thread, so the command can be invoked from any
            // thread.
            GoBackCommand = new Command(Close);
        }

        /// <summary>
        /// Raised on the main thread by LoadData once DocumentStream is set.
        /// </summary>
        public event EventHandler<EventArgs> DocumentReady;

        /// <summary>
        /// Empty, so leaving the page neither logs nor releases DocumentStream. The stream stays
        /// set until Close nulls it or a later load replaces it.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Stored first because LoadData reads NavParams. Without a logged-in user,
            // ExecuteAfterNavigate opens Login and LoadData is skipped.
            NavParams = parameters;
            await ExecuteAfterNavigate(LoadData);
        }

        public async Task LoadData()
        {
            try
            {
                _userInteractionService.ShowLoading();

                // An absent key leaves _document or DocumentStream as an earlier load set it. A
                // value of the wrong type makes the cast throw InvalidCastException, which
                // propagates after the finally hides the loading indicator.
                if (NavParams != null && NavParams.ContainsKey("entity") == true)
                {
                    _document = (EntitySummaryBase)NavParams["entity"];
                }

                if (NavParams != null && NavParams.ContainsKey("fileStream") == true)
                {
                    DocumentStream = (Stream)NavParams["fileStream"];
                }

                // The real work is queued to the main thread, so the finally below hides the
                // loading indicator before the stream has been fetched.
                if (_document != null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                            DocumentName = $"{ _document.Name}";
                            // A stream passed in navigation wins; the cache is asked only when
                            // none came with it.
                            if (DocumentStream == null) DocumentStream = await _weltanexDocumentCache.GetFileStreamAsync(_document);
                            // The view loads the stream into its viewer.
                            DocumentReady?.Invoke(this, EventArgs.Empty);
                        }
                        catch (DocumentNotCachedException)
                        {
                            // The translation is looked up by key through TranslateExtension,
                            // called directly with no service provider.
                            StatusMessage = (string)new TranslateExtension { Text = "DocumentNotCached" }.ProvideValue(null);
                        }
                        catch (EmptyFileIdException)
                        {
                            StatusMessage = (string)new TranslateExtension { Text = "EmptyFileId" }.ProvideValue(null);
                        }
                        catch (Exception ex)
                        {
                            // Any other failure is sent to telemetry under the name LoadData and
                            // shown as the generic error text.
                            Obratra.Mobile.Telemetry.Telemetry.TrackException(nameof(LoadData), ex);
                            StatusMessage = AppResources.ErrorUnexpected;
                        }
                    });
                }
            }
            finally
            {
                _userInteractionService.HideLoading();
            }
        }

        /// <summary>
        /// Peeks at the next four bytes and restores the position, so the caller's read point is
        /// unchanged. For example, a stream at position 0 of a file starting with %PDF returns
        /// true. Fewer than four bytes left gives false.
        /// </summary>
        private bool IsPdfDocumentStream(Stream stream)
        {
            var magicStringBytes = new byte[PdfMagicString.Length];
            if (stream != null)
            {
                var currentPos = stream.Position;
                if (stream.Length - currentPos < PdfMagicString.Length)
                {
                    return false;
                }
                stream.Read(magicStringBytes, 0, PdfMagicString.Length);
                stream.Position = currentPos;
            }
            // For a null stream the buffer is never filled, so the comparison fails and false is
            // returned.
            return Encoding.UTF8.GetString(magicStringBytes, 0, magicStringBytes.Length) == PdfMagicString;
        }

        public void Close()
        {
            // DocumentStream is cleared before going back, which raises change notification so the
            // view drops its reference. GoBackAsync is started without being awaited.
            Device.BeginInvokeOnMainThread(() =>
            {
                DocumentStream = null;
                
                _navigation.GoBackAsync();
            
            });
        }
    }
}
