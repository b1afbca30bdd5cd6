/*
 * A Prism view model that shows the details of one document. Navigating to the page stores the
 * navigation parameters in NavParams and hands DisplayData to the base class's
 * ExecuteAfterNavigate. DisplayData reads the container and parent IDs from those parameters and
 * fetches the document from the data service. It then fills the bindable name, date, size and
 * workflow properties. Each property setter raises a change notification only when the new value
 * differs from the stored one, and the back command pops the navigation stack.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Utilities;
using Prism.Navigation;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Services;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.ViewModels
{
    public class DocumentDetailsViewModel : PageViewModel
    {
        // private variables
        INavigationService _navigation;
        private IDeviceInfoService _deviceInfo;
        /// <summary>
        /// Backing value for the document ID, set from the "containerId" parameter. If that key is
        /// absent, DisplayData reuses whatever ID was stored before, which is Guid.Empty on first
        /// use.
        /// </summary>
        private Guid __documentID;
        private Guid _documentID
        {
            get
            {
                return __documentID;
            }
            set
            {
                if (__documentID == value)
                    return;
                __documentID = value;
                OnPropertyChanged(nameof(_documentID));
            }
        }
        /// <summary>
        /// Parsed only together with "containerId", so whenever that key is present "parentId" must
        /// also hold a valid GUID string, or Guid.Parse throws a FormatException.
        /// </summary>
        private Guid __parentID;
        private Guid _parentID
        {
            get
            {
                return __parentID;
            }
            set
            {
                if (__parentID == value)
                    return;
                __parentID = value;
                OnPropertyChanged(nameof(_parentID));
            }
        }

        private string __name;
        public string DocumentName
        {
            get
            {
                return __name;
            }
            set
            {
                // Ordinal comparison, so a change of letter case alone still counts as a change
                // and raises a notification.
                if (string.Equals(__name, value, StringComparison.Ordinal))
                    return;
                __name = value;
                OnPropertyChanged(nameof(DocumentName));
            }
        }
        private string __dateCreated;
        public string DateCreated
        {
            get
            {
                return __dateCreated;
            }
            set
            {
                if (string.Equals(__dateCreated, value, StringComparison.Ordinal))
                    return;
                __dateCreated = value;
                OnPropertyChanged(nameof(DateCreated));
            }
        }
        private string __dateRevised;
        public string DateRevised
        {
            get
            {
                return __dateRevised;
            }
            set
            {
                if (string.Equals(__dateRevised, value, StringComparison.Ordinal))
                    return;
                __dateRevised = value;
                OnPropertyChanged(nameof(DateRevised));
            }
        }
        private string __size;
        public string Size
        {
            get
            {
                return __size;
            }
            set
            {
                if (string.Equals(__size, value, StringComparison.Ordinal))
                    return;
                __size = value;
                OnPropertyChanged(nameof(Size));
            }
        }
        private DocumentDetailsModel _document;
        public DocumentDetailsModel Document
        {
            get
            {
                return _document;
            }
            set
            {
                if (Equals(_document, value))
                    return;
                _document = value;
                OnPropertyChanged(nameof(Document));
            }
        }
        /// <summary>
        /// DisplayData sets this to true when the current revision lists at least one workflow.
        /// </summary>
        private bool __hasWorkflows;
        public bool HasWorkflows
        {
            get
            {
                return __hasWorkflows;
            }
            set
            {
                if (__hasWorkflows == value)
                    return;
                __hasWorkflows = value;
                OnPropertyChanged(nameof(HasWorkflows));
            }
        }

        /// <summary>
        /// DisplayData replaces the whole collection instead of clearing it. Bindings learn of the
        /// new items through the WorkflowList notification.
        /// </summary>
        private ObservableCollection<WorkflowModel> __workflow;
        public ObservableCollection<WorkflowModel> WorkflowList
        {
            get
            {
                return __workflow;
            }
            set
            {
                if (Equals(__workflow, value))
                    return;
                __workflow = value;
                OnPropertyChanged(nameof(WorkflowList));
            }
        }

        private readonly IDocumentDataService _documentDataService;

        public ICommand GoBackCommand { get; }


        public DocumentDetailsViewModel(INavigationService navigationService, IDocumentDataService documentDataService, IDeviceInfoService deviceInfo) : base(navigationService)
        {
            _navigation = navigationService;
            _documentDataService = documentDataService;
            _deviceInfo = deviceInfo;
            
            GoBackCommand = new Command(Close);
            
        }

        /// <summary>
        /// NavParams is assigned before DisplayData runs because DisplayData reads the IDs from
        /// NavParams rather than from this method's argument.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            NavParams = parameters;
            await ExecuteAfterNavigate(async () => {
                await DisplayData();
            });
        }

        public async Task DisplayData()
        {
            
            

            if (NavParams != null && NavParams.ContainsKey("containerId"))
            {
                _documentID = Guid.Parse(NavParams["containerId"].ToString());
                _parentID = Guid.Parse(NavParams["parentId"].ToString());
            }

            // The same service call is passed both IDs, so the parent ID must be set before this
            // line.
            Document = await _documentDataService.DocumentDetails(_documentID, _parentID, CancellationToken.None);
            DocumentName = string.Format("{0}", Document.Name);

            // The date part uses the current culture's short date pattern ("d"). The device
            // service formats the time part, and the two are joined by a single space.
            DateCreated = Document.CurrentRevision.DateCreated.Date.ToString("d")+" "+_deviceInfo.ConvertToDeviceTimeFormat(Document.CurrentRevision.DateCreated);
            DateRevised = Document.CurrentRevision.DateModified.Date.ToString("d") + " " + _deviceInfo.ConvertToDeviceTimeFormat(Document.CurrentRevision.DateModified);

            // Distinct relies on WorkflowModel's Equals and GetHashCode. Without overrides, it
            // removes only repeated references to the same object.
            if (Document.CurrentRevision.Workflows.Count() > 0)
            {
                var distinctWorkflows = Document.CurrentRevision.Workflows.Distinct();
                WorkflowList = new ObservableCollection<WorkflowModel>();
                foreach (var wf in distinctWorkflows)
                {
                    WorkflowList.Add(wf);
                }
                HasWorkflows = true;
            }
            // The size travels as a decimal string. A SizeInBytes of 2048, for example, becomes
            // "2048" and is then handed to the formatter, which adds the suffix.
            string sizeInBytesString = GetCurrentPrimaryFileSize();

            Size = FileSizeFormatter.FormatByteSizeWithSuffix(sizeInBytesString);
        }
        /// <summary>
        /// Returns "0" when the current revision has no primary file, so such a document is shown
        /// with the formatter's result for zero bytes.
        /// </summary>
        string GetCurrentPrimaryFileSize()
        {
            string sizeInBytesString = "0";
            var primaryFile = Document.CurrentRevision.PrimaryFile;
            if (primaryFile != null)
            {
                sizeInBytesString = primaryFile.SizeInBytes.ToString();
            }
            return sizeInBytesString;
        }

        /// <summary>
        /// Only writes a debug trace and keeps all loaded data, so the properties still hold the
        /// previous document until DisplayData runs again.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            
            Debug.WriteLine("DocumentDetailsViewModel: OnNavigatedFrom");
        }

        /// <summary>
        /// Bound to GoBackCommand. GoBackAsync is not awaited, so the command returns before
        /// navigation finishes.
        /// </summary>
        private void Close()
        {
            _navigation.GoBackAsync();
        }
    }
}
