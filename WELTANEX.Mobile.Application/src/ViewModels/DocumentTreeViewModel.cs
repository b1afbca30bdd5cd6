/*
 * Backs a page that lists the child containers and documents of one container, along with its
 * breadcrumb trail, a text filter, favourite toggling and a long-press options menu for documents.
 * Navigation arrives through OnNavigatedTo and runs Load, which resolves the container from the
 * navigation parameters or the last navigation URI. Load then builds the breadcrumbs and fills
 * Children using a network-refreshing read. Later cache, document and favourite events update
 * Children in place, and they all share one single-slot semaphore with the rebuild, so only one of
 * them touches the list at a time. Network activity events switch the platform-specific busy
 * flags, and those flags decide when AreNoItems is recomputed.
 */
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using WELTANEX.Mobile.Application.Events;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Localization;
using WELTANEX.Mobile.Application.Resources;
using WELTANEX.Mobile.Application.Services;
using WELTANEX.Mobile.Application.ViewModels.DocumentTree;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Models;
using Xamarin.Forms;
using Unity;

namespace WELTANEX.Mobile.Application.ViewModels
{
    /// <summary>
    /// Keeps a static reference to the most recently constructed instance in Instance, so other
    /// code can reach the live tree without navigation.
    /// </summary>
    public class DocumentTreeViewModel : PageViewModel
    {
        /// <summary>
        /// Raised with null event args right after Breadcrumbs has been replaced with a freshly
        /// built collection.
        /// </summary>
        public event EventHandler BreadcrumbsChanged;

        /// <summary>
        /// These three command fields stay null until their property getters first create the
        /// commands.
        /// </summary>
        ICommand _onBreadcrumbItemSelectedCommand;
        ICommand _onDocumentDetailsCommand;
        ICommand _onFavouriteCommand;
        

        private readonly IContainerService _containerService;
        private readonly IMasterNavigationService _masterNavigation;

        private ContainerModel _currentContainer;

        /// <summary>
        /// SemaphoreSlim(1,1) serialises UpdateChildren, OnDocumentUpdated and OnFavouriteUpdated
        /// over Children. It is not reentrant, so if one of these methods called another while
        /// holding it, the call would wait forever.
        /// </summary>
        private readonly SemaphoreSlim _childrenLock;

        private readonly IEventAggregator _eventAggregator;

        private IPageDialogService _pageDialogService;

        /// <summary>
        /// Filled by Unity property injection rather than the constructor. ShowOptionsMenuAsync
        /// depends on it for the action sheet.
        /// </summary>
        [Unity.Dependency]
        public IPageDialogService PageDialogService
        {
            get { return _pageDialogService; }
            set
            {
                // Skips the change notification when the same service instance is assigned again.
                if (object.Equals(_pageDialogService, value))
                    return;

                _pageDialogService = value;
                OnPropertyChanged();
            }
        }

        private IUserInteractionService _userInteractionService;
        private INativeViewerService _nativeViewerService;
        private ISupportedFileExtensions _supportedExtensions;
        private IWeltanexDocumentCache _documentCache;

        /// <summary>
        /// Limit passed to the name truncation helper when GetContainerName runs on a phone in
        /// portrait orientation.
        /// </summary>
        public const int MAX_CONTAINER_NAME_CHARACTERS = 40;
        /// <summary>
        /// When true, GetContainerName returns the full container name even on a phone.
        /// </summary>
        public bool isOrientatedLandscape = false;

        internal delegate void FilterChanged();
        /// <summary>
        /// OnFilterTextChanged invokes this with no null check, so it must be assigned before
        /// FilterText is first changed to a different value.
        /// </summary>
        internal FilterChanged filterTextChanged;
        /// <summary>
        /// Starts empty, so FilterRecords lets every item through until some text is entered.
        /// </summary>
        private string filterText = "";
        public string FilterText
        {
            get
            {
                return filterText;
            }
            set
            {
                //call our OnFilterTextChanged method if text is different
                if (!string.Equals(filterText, value))
                {
                    // The field is updated before the callback runs, so filterTextChanged and
                    // FilterRecords already see the new text when they read FilterText.
                    filterText = value;
                    OnFilterTextChanged();
                    RaisePropertyChanged(nameof(FilterText));
                }
            }
        }

        //if a long press occurs on a document line, prevent the tap gesture firing also
        public bool isLongPressedOn = false;

        /// <summary>
        /// Activity indicator flag used on iOS. InitialiseActivityIndicator sets it only on that
        /// platform, and OnCacheUpdated consults it there.
        /// </summary>
        bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Activity indicator flag for platforms other than iOS. OnCacheUpdated consults it on
        /// those platforms before recomputing AreNoItems.
        /// </summary>
        bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True only while PullToRefresh is awaiting the network-refreshing reload.
        /// </summary>
        bool _isPullRefresh;
        public bool IsPullRefresh
        {
            get { return _isPullRefresh; }
            set
            {
                if (_isPullRefresh != value)
                {
                    _isPullRefresh = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Drives the empty-state display. IsGridVisible is its negation, so both notifications are
        /// raised whenever it changes.
        /// </summary>
        private bool _areNoItems;
        public bool AreNoItems
        {
            get { return _areNoItems; }
            set
            {
                if (_areNoItems != value)
                {
                    _areNoItems = value;
                    OnPropertyChanged(nameof(IsGridVisible));
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Has no backing field of its own; the change notification comes from the AreNoItems
        /// setter.
        /// </summary>
        public bool IsGridVisible
        {
            get { return !_areNoItems; }
        }


        private string _username;
        public string Username
        {
            get { return _username; }
            set
            {
                if (string.Equals(_username, value))
                    return;

                _username = value;
                OnPropertyChanged();
            }
        }

        private string _organization;
        public string Organization
        {
            get { return _organization; }
            set
            {
                if (string.Equals(_organization, value))
                    return;

                _organization = value;
                OnPropertyChanged();
            }
        }

        private string _containerName;
        public string ContainerName
        {
            get { return _containerName; }
            set
            {
                if (string.Equals(_containerName, value))
                    return;
                _containerName = value;
                OnPropertyChanged();
            }
        }

        private string _iconFilename;
        public string IconFilename
        {
            get { return _iconFilename; }
            set
            {
                if (string.Equals(_iconFilename, value))
                    return;

                _iconFilename = value;
                OnPropertyChanged();
            }
        }


        private bool _showSearch;
        public bool ShowSearch
        {
            get { return _showSearch; }
            set
            {
                if (_showSearch != value)
                {
                    _showSearch = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True only on phones that are not running iOS. For example, an Android phone gives true,
        /// while an iPhone or an Android tablet gives false.
        /// </summary>
        public bool IsNotIOSPhone
        {
            get
            {
                return !Device.RuntimePlatform.Equals(Device.iOS) && Device.Idiom == TargetIdiom.Phone;
            }
        }

        /// <summary>
        /// Re-evaluated on every read and raises no change notification. It is true when offline
        /// mode is set in the settings or when Xamarin.Essentials reports no network access.
        /// </summary>
        public bool IsOffline
        {
            get
            {
                return CommonSettings.OfflineMode || Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.None;
            }
        }


        /// <summary>
        /// Set together with the platform busy flag when network activity starts, and cleared with
        /// them when it ends.
        /// </summary>
        private bool _isSync;
        public bool IsSync
        {
            get { return _isSync; }
            set
            {
                if (_isSync != value)
                {
                    _isSync = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Points at the last instance whose constructor finished; it is never cleared.
        /// </summary>
        public static DocumentTreeViewModel Instance
        {
            get { return _instance; }
        }
        private static DocumentTreeViewModel _instance;

        ObservableCollection<DocumentTreeLineViewModel> _children;
        /// <summary>
        /// The same collection instance is cleared and refilled by UpdateChildren rather than
        /// replaced, so bindings keep observing one object.
        /// </summary>
        public ObservableCollection<DocumentTreeLineViewModel> Children
        {
            get { return _children; }
            set
            {
                if (object.Equals(_children, value))
                    return;

                _children = value;
                OnPropertyChanged();
            }
        }

        ObservableCollection<BreadcrumbViewModel> _breadcrumbs;
        /// <summary>
        /// Replaced as a whole by PopulateBreadcrumbs instead of being edited item by item.
        /// </summary>
        public ObservableCollection<BreadcrumbViewModel> Breadcrumbs
        {
            get { return _breadcrumbs; }
            private set
            {
                if (object.Equals(_breadcrumbs, value))
                    return;

                _breadcrumbs = value;
                OnPropertyChanged();
            }
        }

        ICommand _childTappedCommand;
        public ICommand ChildTappedCommand
        {
            get { return _childTappedCommand; }
            private set
            {
                if (object.Equals(_childTappedCommand, value))
                    return;

                _childTappedCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand _childLongPressedCommand;
        public ICommand ChildLongPressedCommand
        {
            get { return _childLongPressedCommand; }
            private set
            {
                if (object.Equals(_childLongPressedCommand, value))
                    return;

                _childLongPressedCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand OnBreadcrumbItemSelectedCommand
        {
            get
            {
                // The command is created on first access and cached, so the same instance is
                // returned to every binding after that.
                return _onBreadcrumbItemSelectedCommand ??
                  (_onBreadcrumbItemSelectedCommand = new Command<BreadcrumbViewModel>(async (item) => await OnBreadcrumbItemSelected(item)));
            }
        }

        public ICommand OnDocumentDetailsCommand
        {
            get
            {
                return _onDocumentDetailsCommand ??
                  (_onDocumentDetailsCommand = new Command<DocumentTreeLineViewModel>(async (item) => await OnDocumentDetailsSelected(item)));
            }
        }

        public ICommand OnFavouriteCommand
        {
            get
            {
                return _onFavouriteCommand ??
                  (_onFavouriteCommand = new Command<DocumentTreeLineViewModel>(async (item) => await OnFavouriteSelected(item)));
            }
        }

        /// <summary>
        /// Assigned once in the constructor and bound to GoBack.
        /// </summary>
        public ICommand BackCommand { get; }

        /// <summary>
        /// The same navigation service that is passed to the base class, kept here for GoBack.
        /// </summary>
        private INavigationService _navigation;


        private string _chevronIcon;
        public string ChevronIcon
        {
            get { return _chevronIcon; }
            set
            {
                if (string.Equals(_chevronIcon, value))
                    return;

                _chevronIcon = value;
                OnPropertyChanged();
            }
        }

        private string _formattedRevisionDescription;          
        public string FormattedRevisionDescription
        {
            get { return _formattedRevisionDescription; }
            set
            {
                if (string.Equals(_formattedRevisionDescription, value))
                    return;

                _formattedRevisionDescription = value;
                OnPropertyChanged();
            }
        }

        private object _tag;
        public object Tag
        {
            get { return _tag; }
            set
            {
                if (object.Equals(_tag, value))
                    return;

                _tag = value;
                OnPropertyChanged();
            }
        }

        private string _size;
        public string Size
        {
            get { return _size; }
            set
            {
                if (string.Equals(_size, value))
                    return;

                _size = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Dependencies arrive through the constructor, except the dialog service, which is
        /// injected as a property after construction.
        /// </summary>
        public DocumentTreeViewModel(INavigationService navigationService,
            IContainerService containerService,
            IMasterNavigationService masterNavigation,
            IEventAggregator eventAggregator,
            INativeViewerService nativeViewerService,
            IUserInteractionService userInteractionService,
            IWeltanexDocumentCache documentCache,
            ISupportedFileExtensions supportedExtensions) :
            base(navigationService)
        {
            _navigation = navigationService;
            _containerService = containerService;
            _masterNavigation = masterNavigation;
            _documentCache = documentCache;
            _childrenLock = new SemaphoreSlim(1, 1);

            // Children exists before the event subscriptions below, so handlers that fire early
            // find an empty collection rather than null.
            Children = new ObservableCollection<DocumentTreeLineViewModel>();

            ChildTappedCommand = new Command<DocumentTreeLineViewModel>(async child => await NavigateChild(child));
            ChildLongPressedCommand = new Command<DocumentTreeLineViewModel>(async child => await OpenOptions(child));
            BackCommand = new Command(GoBack);
            _eventAggregator = eventAggregator;
            _nativeViewerService = nativeViewerService;
            _userInteractionService = userInteractionService;
            _supportedExtensions = supportedExtensions;
            // All three subscriptions are made at construction, before any container is loaded.
            SubscribeNetworkActivityEvent();
            SubscribeDocumentChangedEvent();
            SubscribeFavouriteChangedEvent();

            // Assigned last, so Instance only ever exposes a fully constructed view model.
            _instance = this;
        }

        private void SubscribeDocumentChangedEvent()
        {
            // Handled on the UI thread because OnDocumentUpdated mutates lines that are bound to
            // the view.
            _eventAggregator.GetEvent<DocumentChangedEvent>().Subscribe(
                new Action<Guid>(async c => await OnDocumentUpdated(c)), ThreadOption.UIThread);
        }

        private void SubscribeNetworkActivityEvent()
        {
            // This Prism overload keeps only a weak reference to the subscriber and delivers
            // events on the publisher's thread.
            _eventAggregator.GetEvent<NetworkActivityEvent>().Subscribe(IsNetworkActive => SetVisibility(IsNetworkActive), false);
        }

        private void SubscribeFavouriteChangedEvent()
        {
            // Favourite changes published by this instance come back here as well, on the UI
            // thread.
            _eventAggregator.GetEvent<FavouriteChangedEvent>().Subscribe(
                async c => await OnFavouriteUpdated(c), ThreadOption.UIThread);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            Debug.WriteLine("DocumentTreeViewModel: OnNavigatedFrom");
        }

        /// <summary>
        /// The async void override cannot be awaited by the navigation framework.
        /// OnNavigatedToAsync is public so other callers can await the same load.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            await OnNavigatedToAsync(parameters);
        }

        public async Task OnNavigatedToAsync(INavigationParameters parameters)
        {
            Debug.WriteLine("DocumentTreeViewModel: OnNavigatedTo");

            // Stored first because Load, GetCurrentContainer and IsAlreadyLoaded all read
            // NavParams rather than taking it as an argument.
            NavParams = parameters;
            await ExecuteAfterNavigate(Load);
        }

        /// <summary>
        /// Order matters here: resolve the container, fall back to enterprise selection if there is
        /// none, load the page content, then record the location only for a real container id.
        /// </summary>
        protected async Task Load()
        {
            // Because IsNavigatingBack returns true, this check skips loading whenever a container
            // has already been loaded. In effect, each instance loads once.
            if (IsAlreadyLoaded()) return;

            _currentContainer = await GetCurrentContainer(NavParams);
            if (_currentContainer == null)
            {
                // No container could be resolved, so the user is sent to enterprise selection with
                // the back stack cleared and nothing else is populated.
                _masterNavigation.NavigateToChooseEnterpriseClearingBackStack();
                return;
            }

            await PopulateContainer();


            // Only store if the parent is sane
            if ((_currentContainer != null) && (_currentContainer.ID != Guid.Empty))
            {
                SetContainerValues();

                // Records the id under the same "containerId" key that GetCurrentContainer reads
                // on a later navigation.
                AddNavigationKey("containerId", _currentContainer.ID.ToString());
                SetLastLocation("DocumentTree");
            }
        }

        private void SetContainerValues()
        {
            ContainerName = GetContainerName();
            IconFilename = ContainerHelper.GetIconFilenameForContainerType(_currentContainer.ContainerType);
        }

        /// <summary>
        /// Only consulted once a container exists; the short-circuit keeps the helper methods from
        /// dereferencing a null _currentContainer.
        /// </summary>
        private bool IsAlreadyLoaded()
        {
            return _currentContainer != null && (((!ContainerParameterExists() && !HasNavigatedToCurrentContainer()) || IsNavigatingBack()));
        }

        private bool ContainerParameterExists()
        {
            // True when more than one navigation parameter is present.
            return NavParams.Count > 1;
        }

        private bool HasNavigatedToCurrentContainer()
        {
            // Compares the loaded container with the id recorded in the last navigation URI.
            return _currentContainer.ID == RetrieveContainerIDFromLastNavigationUri();
        }

        private bool IsNavigatingBack()
        {
            return true;
        }

        /// <summary>
        /// Sets the user labels, subscribes to cache updates for this container, then builds the
        /// breadcrumbs before fetching the children.
        /// </summary>
        private async Task LoadCurrentContainer(CALVINO.DataAccess.Models.UserProfileModel currentUser)
        {
            Debug.WriteLine("DocumentTreeViewModel: Authentication assured");

            Username = currentUser.Name;
            Organization = currentUser.Organisation;

            // The filter reads _currentContainer when each event arrives, so only updates whose id
            // matches the loaded container reach OnCacheUpdated.
            EventAggregator.GetEvent<CacheUpdatedEvent>().Subscribe(
                new Action<Guid>(async c => await OnCacheUpdated(c)), ThreadOption.UIThread, false,
                updatedId => updatedId == _currentContainer.ID);

            await PopulateBreadcrumbs();
            await PopulateChildrenWithNetwork();
        }

        /// <summary>
        /// Builds one breadcrumb per ancestor returned by the service, marking the current
        /// container and the entries from the second-to-last onward.
        /// </summary>
        private async Task PopulateBreadcrumbs()
        {
            var contents = await _containerService.GetContainerAncestors(_currentContainer.ID);
            var breadcrumbViewModels = new List<BreadcrumbViewModel>();
            var index = 0;
            var isPreviousLast = false;
            foreach (var path in contents)
            {
                // With fewer than two ancestors, isPreviousLast stays false for every crumb. For
                // A, B, C the flag turns true at index 1 and is never reset, so B and C both
                // receive true.
                if (contents.Count() >= 2)
                {
                    if (index == contents.Count() - 2)
                    {
                        isPreviousLast = true;
                    }
                }
                // The second argument marks the crumb whose id equals the loaded container's id.
                breadcrumbViewModels.Add(new BreadcrumbViewModel(path, path.ID == _currentContainer.ID, isPreviousLast));
                index++;
            }
            Breadcrumbs = new ObservableCollection<BreadcrumbViewModel>(breadcrumbViewModels);
            // Raised after the property is assigned, so listeners read the new collection.
            BreadcrumbsChanged?.Invoke(this, null);
        }

        private async Task OnBreadcrumbItemSelected(BreadcrumbViewModel selectedBreadcrumb)
        {
            // Ignores a null selection and taps on the current container's own crumb.
            if (selectedBreadcrumb != null && selectedBreadcrumb.Container.ID != _currentContainer.ID)
            {
                string path = "DocumentTree";
                
                var parameters = new NavigationParameters();
                // Passing the model under "container" lets GetCurrentContainer on the new page use
                // it directly without another service lookup.
                parameters.Add("container", selectedBreadcrumb.Container);
                await NavigateAsync(path, parameters, animated: true);
            }
        }

        /// <summary>
        /// Get the current container from the navigation parameters, or null if none present.
        /// </summary>
        private async Task<ContainerModel> GetCurrentContainer(INavigationParameters parameters)
        {
            // Lookup order: a ContainerModel under "container", then a Guid string under
            // "containerId" (Guid.Parse throws on an invalid string), then the id from the last
            // navigation URI when that id is not empty. Null params or no match gives null.
            if (parameters != null)
            {
                if (parameters.ContainsKey("container"))
                {
                    return (ContainerModel)parameters["container"];
                }
                else if (parameters.ContainsKey("containerId"))
                {
                    return await _containerService.GetContainer(Guid.Parse(parameters["containerId"].ToString()), CancellationToken.None);
                }
                else
                {
                    var id = RetrieveContainerIDFromLastNavigationUri();
                    if (id != Guid.Empty)
                    {
                        return await _containerService.GetContainer(id, CancellationToken.None);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the WithNetworkUpdate service calls, unlike OnCacheUpdated, which reads the plain
        /// versions.
        /// </summary>
        private async Task PopulateChildrenWithNetwork()
        {
            IEnumerable<ContainerModel> containerChildren = await _containerService.GetContainerChildrenWithNetworkUpdateAsync(
                _currentContainer.ID, CancellationToken.None);
            ContainerContentsModel contentChildren = await _containerService
                .GetContainerContentsWithNetworkUpdateAsync(_currentContainer.ID, _currentContainer.ContainerType, CancellationToken.None);
            await UpdateChildren(containerChildren, contentChildren);

            // Offline, no cache update may arrive later, so the empty state is decided here
            // instead.
            if (IsOffline)
            {
                AreNoItems = !Children.Any();
            }
        }


        /// <summary>
        /// Rebuilds Children under the lock: containers sorted by name come first, then contents
        /// sorted by modification date with the newest first.
        /// </summary>
        private async Task UpdateChildren(IEnumerable<ContainerModel> containerChildren, ContainerContentsModel contentChildren)
        {
            await _childrenLock.WaitAsync();
            try
            {
                // The list is cleared at once and filled item by item, so bindings observe
                // intermediate states while the per-item cache checks are awaited.
                Children.Clear();
                
                foreach (var container in containerChildren.OrderBy(x => x.Name))
                {
                    // A null favourite flag is normalised to false before the line is built.
                    if (!container.IsFavourite.HasValue)
                        container.IsFavourite = false;
                    Children.Add(new ContainerLineViewModel(container));
                }
                // With null contents, only the container lines are added.
                if(contentChildren != null)
                {
                    foreach (var content in contentChildren.Children().OrderByDescending(x => x.DateModified))
                    {
                        if(_currentContainer.ContainerType == ContainerType.Favourite)
                        {
                            // Inside a Favourite container, each item is stamped with that
                            // container's id as its current context.
                            content.CurrentContextID = _currentContainer.ID;
                        }
                        var line = await InitializeEntitySummaryLine(content);
                        Children.Add(line);
                    }
                }

            }
            finally
            {
                _childrenLock.Release();
            }
        }

        private async Task<EntitySummaryLineViewModel> InitializeEntitySummaryLine(IEntitySummary content)
        {
            // Creates a new line with the viewer, interaction, cache and extension services, then
            // hands it to the overload below.
            var line = new EntitySummaryLineViewModel(_nativeViewerService, _userInteractionService, _documentCache, _supportedExtensions);
            return await InitializeEntitySummaryLine(content, line);
        }

        private async Task<EntitySummaryLineViewModel> InitializeEntitySummaryLine(IEntitySummary content, EntitySummaryLineViewModel line)
        {
            // Whether the file is already cached is checked before Initialize. The cast throws if
            // the summary is not an EntitySummaryBase.
            var isDocumentCached = await _documentCache.IsFileCached((EntitySummaryBase)content);
            line.Initialize(content, isDocumentCached);
            return line;
        }

        /// <summary>
        /// Called when the cache has been updated, e.g. when new information has been received from the network
        /// </summary>
        public async Task OnCacheUpdated(Guid containerId)
        {
            // The empty state is cleared before reloading, so the grid shows while the children
            // are refetched.
            AreNoItems = false;
            IEnumerable<ContainerModel> containerChildren = await _containerService.GetContainerChildrenAsync(_currentContainer.ID, CancellationToken.None);
            ContainerContentsModel contentChildren = await _containerService.GetContainerContentsAsync(_currentContainer.ID, _currentContainer.ContainerType, CancellationToken.None);
            await UpdateChildren(containerChildren, contentChildren);

            // AreNoItems is recomputed only when the platform's indicator is off: IsBusy on iOS,
            // IsLoading elsewhere. For example, on Android with IsLoading true, AreNoItems stays
            // false.
            if (!IsBusy && Device.RuntimePlatform.Equals(Device.iOS))
            {
                AreNoItems = !Children.Any();
            }
            else if (!IsLoading && !Device.RuntimePlatform.Equals(Device.iOS))
            {
                AreNoItems = !Children.Any();
            }
        }

        /// <summary>
        /// Refreshes a single document line in place when the line is present and is an entity
        /// summary line; otherwise it only takes and releases the lock.
        /// </summary>
        public async Task OnDocumentUpdated(Guid documentId)
        {
            await _childrenLock.WaitAsync();
            try
            {
                if (Children.FirstOrDefault(line => line.Id == documentId) is EntitySummaryLineViewModel oldDocumentSummaryViewModel)
                {
                    await ReinitializeEntitySummaryLine(oldDocumentSummaryViewModel);
                    // The delay runs while the lock is still held, so other Children updates wait
                    // at least another 600 ms.
                    await DelayForDataGridUpdate();
                }
            }
            finally
            {
                _childrenLock.Release();
            }
        }

        /// <summary>
        /// Changes nothing itself; it only holds the lock for the delay when the published line is
        /// a container line currently in Children.
        /// </summary>
        public async Task OnFavouriteUpdated(DocumentTreeLineViewModel updatedLine)
        {
            await _childrenLock.WaitAsync();
            try
            {
                if (Children.FirstOrDefault(x => x == updatedLine) is ContainerLineViewModel oldContainerViewModel)
                {
                    await DelayForDataGridUpdate();
                }
            }
            finally
            {
                _childrenLock.Release();
            }
        }
        private async Task ReinitializeEntitySummaryLine(EntitySummaryLineViewModel oldDocumentSummaryViewModel)
        {
            // Fetches the latest summary by the line's id, then reinitialises the existing line
            // object instead of replacing it in Children.
            var updatedDocumentSummary = await _containerService.GetDocumentAsync(oldDocumentSummaryViewModel.Id, CancellationToken.None);
            UpdateFields(oldDocumentSummaryViewModel, updatedDocumentSummary);
            await InitializeEntitySummaryLine(updatedDocumentSummary, oldDocumentSummaryViewModel);
        }

        private void UpdateFields(EntitySummaryLineViewModel oldDocumentSummaryViewModel, DocumentSummaryModel updatedDocumentSummary)
        {
            // Copies the organisation shown on the old line into the fetched summary, so the
            // reinitialised line keeps it.
            updatedDocumentSummary.Organisation = oldDocumentSummaryViewModel.Organisation;
        }

        private async Task DelayForDataGridUpdate()
        {
            // Fixed 600 ms pause, always awaited by its callers while they hold _childrenLock.
            await Task.Delay(600);
        }

        public async Task NavigateChild(DocumentTreeLineViewModel child)
        {
            // A tap that follows a long press is ignored. ShowOptionsMenuAsync resets the flag
            // once the menu has been handled.
            if (!isLongPressedOn)
            {
                // Passes false here, whereas the external viewer option in the options menu passes
                // true.
                await child.NavigateToLine(NavigationService, false);
                isLongPressedOn = false; //no selection made
            }
        }

        public async Task OpenOptions(DocumentTreeLineViewModel child)
        {
            //options menu to display
            if (child.EntityType == EntityType.Document)
            {
                // Set before the menu is awaited, so a tap that fires during the press is
                // suppressed by NavigateChild.
                isLongPressedOn = true;

                await ShowOptionsMenuAsync(child);
            }
        }

        /// <summary>
        /// Shows an action sheet offering information and external viewing. Cancel or any other
        /// result does nothing, and the long-press flag is cleared at the end.
        /// </summary>
        public async Task ShowOptionsMenuAsync(DocumentTreeLineViewModel child)
        {
            if (child == null)
            {
                return;
            }

            List<string> rightButtonOptions = new List<string>();

            rightButtonOptions.Add(AppResources.Information);
            rightButtonOptions.Add(AppResources.ExternalViewer);

            // Passing null as the destructive button means the sheet shows only the cancel button
            // and the two options.
            string action = await PageDialogService.DisplayActionSheetAsync(child.Name, AppResources.Cancel, null, rightButtonOptions.ToArray());

            if (action == AppResources.Information)
            {
                await OnDocumentDetailsSelected(child);
            }
            else if (action == AppResources.ExternalViewer)
            {
                await child.NavigateToLine(NavigationService, true);
            }
            else if (action == AppResources.Cancel)
            {
                //do nothing;
            }

            // Reached after every choice, which re-enables taps. It is skipped only if an awaited
            // call above throws.
            isLongPressedOn = false; //no selection made
        }

        //command
        private async Task OnDocumentDetailsSelected(DocumentTreeLineViewModel itemSelected)
        {
            // Does nothing while offline, so the details page is opened only with network access.
            if (IsOffline)
            {
                return;
            }

            if (itemSelected != null)
            {
                // The item's id is sent under "containerId", and the parent id is the loaded
                // container's parent rather than the item's.
                var parameters = new NavigationParameters
                {
                    { "containerId", itemSelected.ID },
                    { "parentId", _currentContainer.ParentContainerID }
                };

                await NavigationService.NavigateAsync("DocumentDetails", parameters, useModalNavigation: true, animated: true);
            }
        }

        private void RaiseFavouriteChangedEvent(DocumentTreeLineViewModel item)
        {
            // Publishes the line itself, which this instance also receives through
            // OnFavouriteUpdated.
            _eventAggregator.GetEvent<FavouriteChangedEvent>().Publish(item);
        }

        private async Task OnFavouriteSelected(DocumentTreeLineViewModel itemSelected)
        {
            // Only containers can be toggled. The service call is awaited before the local flag
            // flips, so an exception there leaves the flag unchanged.
            if (itemSelected.EntityType == EntityType.Container)
            {
                await _containerService.UpdateFavourite(itemSelected);
                // A null flag counts as not a favourite, so it becomes true.
                if (itemSelected.IsFavourite == true)
                {
                    itemSelected.IsFavourite = false;
                }
                else
                {
                    itemSelected.IsFavourite = true;
                }
                RaiseFavouriteChangedEvent(itemSelected);
            }
        }

        public async Task ExecutePullToRefresh()
        {
            // Runs through the same after-navigation wrapper as Load.
            await ExecuteAfterNavigate(PullToRefresh);
        }

        public async Task PullToRefresh()
        {
            // Does nothing until a container has been loaded. If the reload throws, IsPullRefresh
            // stays true.
            if (_currentContainer != null)
            {
                IsPullRefresh = true;
                await PopulateChildrenWithNetwork();
                IsPullRefresh = false;
            }
        }

        /// <summary>
        /// The default setting to show the activity indicator when the network is active
        /// </summary>
        /// <param name="IsNetworkActive"></param>
        private void SetVisibility(bool IsNetworkActive)
        {
            // Fed by NetworkActivityEvent: true starts the platform-specific indicators, false
            // clears all of them.
            if (IsNetworkActive)
            {
                InitialiseActivityIndicator();
            }
            else
            {
                FinaliseActivityIndicator();
            }
        }

        private async Task PopulateContainer()
        {
            // Passes the base class's CurrentUserProfile, which supplies the user name and
            // organisation labels.
            await LoadCurrentContainer(CurrentUserProfile);
        }


        private void InitialiseActivityIndicator()
        {
            // On iOS this sets IsBusy; on every other platform it sets IsLoading. OnCacheUpdated
            // then checks whichever flag matches the platform.
            IsBusy = Device.RuntimePlatform.Equals(Device.iOS);
            IsLoading = !Device.RuntimePlatform.Equals(Device.iOS);
            if (IsPullRefresh && Device.RuntimePlatform.Equals(Device.Android))
            {
                IsLoading = true;
            }
            IsSync = true;
        }

        private void FinaliseActivityIndicator()
        {
            // A chained assignment that clears all three flags at once.
            IsBusy = IsSync = IsLoading = false;
        }

        public string GetContainerName()
        {
            // Tablets, desktops and landscape phones get the full name. Portrait phones get a name
            // truncated to MAX_CONTAINER_NAME_CHARACTERS.
            return !Device.Idiom.Equals(TargetIdiom.Phone) || isOrientatedLandscape ?
                _currentContainer.Name :
                ContainerHelper.GetTruncatedName(_currentContainer.Name, MAX_CONTAINER_NAME_CHARACTERS);
        }

        /// <summary>
        /// Filter predicate for the list. The type comparisons are exact, so subclasses and any
        /// other objects are always kept, as is everything when the text is empty.
        /// </summary>
        public bool FilterRecords(object o)
        {
            //if the search box is empty, all items show
            if (!(FilterText.Equals("")))
            {
                if (o.GetType() == typeof(ContainerLineViewModel))
                    return FilterContainerLine(o as ContainerLineViewModel);
                else if (o.GetType() == typeof(EntitySummaryLineViewModel))
                    return FilterEntitySummaryLine(o as EntitySummaryLineViewModel);
            }
            return true;
        }

        private bool FilterContainerLine(ContainerLineViewModel item)
        {
            // Case-insensitive substring match on any field; null fields never match. Dates are
            // compared through their default ToString, so whether a date matches depends on the
            // current culture's format. For example, "pdf" matches the extension "PDF".
            if ((item.Name?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.CreatedBy?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.Size?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.Description?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.DateCreated.ToString().ToLower().Contains(FilterText.ToLower()) ||
                (item.Revision?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.Status?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.Organisation?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.Author?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.DateRevised?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.DateModified.ToString().ToLower().Contains(FilterText.ToLower()))))
            {
                return true;
            }
            else
                return false;
        }

        private bool FilterEntitySummaryLine(EntitySummaryLineViewModel item)
        {
            // Also searches the underlying _document fields. DateDue is only tested when it has a
            // value.
            if ((item.Author?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item._document.AssignedTo?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.Name?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.DateCreated.ToString().ToLower().Contains(FilterText.ToLower()) ||
                (item.DateModified.ToString().ToLower().Contains(FilterText.ToLower()) ||
                (item.Description?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item._document.Extension?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item._document.RevisionRef?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.Status?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item._document.State?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item._document.ParentName?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item._document.DateDue.HasValue ? item._document.DateDue.ToString().ToLower().Contains(FilterText.ToLower()) : false) ||
                (item.Organisation?.ToLower().Contains(FilterText.ToLower()) ?? false) ||
                (item.DateRevised?.ToLower().Contains(FilterText.ToLower()) ?? false))))
            {
                return true;
            }
            else
                return false;
        }

        private void OnFilterTextChanged()
        {
            // Lets the view re-run its filtering after FilterText has changed.
            filterTextChanged();
        }

        public void GoBack()
        {
            // The navigation task is not awaited, so GoBack returns before the back navigation
            // finishes.
            _navigation.GoBackAsync();
        }
    }
}
