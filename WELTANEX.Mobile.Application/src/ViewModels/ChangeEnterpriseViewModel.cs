/*
 * Lists the enterprises the user can switch to and opens the document tree for the chosen one. On
 * arrival it subscribes to cache-update events and then loads the list through the service's
 * network-updating call. Later cache updates for the enterprise parent reload the list from cache
 * only. IsLoading is set true around each load and back to false when it finishes.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Events;
using Prism.Navigation;
using WELTANEX.Mobile.Application.Events;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Localization;
using WELTANEX.Mobile.Application.Resources;
using CALVINO.Core.Models;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.ViewModels
{
    /// <summary>
    /// Change Enterprise viewmodel
    /// </summary>
    public class ChangeEnterpriseViewModel : PageViewModel
    {
        private bool isLoading;

        private readonly IContainerService _containerService;

        /// <summary>
        /// Raises a change notification only when the value actually differs, so repeated sets of
        /// the same value stay silent.
        /// </summary>
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                if (isLoading == value)
                    return;

                isLoading = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<ContainerModel> items;

        /// <summary>
        /// ObservableCollection does not override Equals, so this is a reference check; each load
        /// builds a new collection and therefore always notifies.
        /// </summary>
        public ObservableCollection<ContainerModel> Items
        {
            get => items;
            set
            {
                if (Equals(items, value))
                    return;

                items = value;
                OnPropertyChanged();
            }
        }

		/// <summary>
		/// Read from settings on each access; nothing in this class raises a change notification
		/// for it.
		/// </summary>
		public bool IsOffline
		{
            get
			{
                return CommonSettings.OfflineMode;
            }
		}

        private ICommand _enterpriseTappedCommand;

        /// <summary>
        /// Created on first read and cached in the field, so every later read returns the same
        /// instance.
        /// </summary>
        public ICommand EnterpriseTappedCommand => _enterpriseTappedCommand ?? (_enterpriseTappedCommand = new Command<ContainerModel>(async (ContainerModel container) => await OnEnterpriseTapped(container)));

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="containerService"></param>
        public ChangeEnterpriseViewModel(INavigationService navigationService, IContainerService containerService)
            : base(navigationService)
        {
            _containerService = containerService;
        }

        /// <summary>
        /// The id is not used here; the subscription filter has already matched it against the
        /// enterprise parent id.
        /// </summary>
        private async Task OnCacheUpdated(Guid updatedContainerId)
        {
            await LoadCachedEnterprises();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            Debug.WriteLine("ChangeEnterpriseViewModel: OnNavigatedFrom");
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            Debug.WriteLine("ChangeEnterpriseViewModel: OnNavigatedTo");

            // Prism runs the handler on the UI thread, and the filter admits only updates whose id
            // equals the service's current enterprise parent id, checked when the event is
            // published.
            EventAggregator
                .GetEvent<CacheUpdatedEvent>()
                .Subscribe(async c => await OnCacheUpdated(c), ThreadOption.UIThread, false, updatedContainerId => updatedContainerId == _containerService.EnterpriseParentId);

            // The first load uses the network-updating path; reloads triggered by cache events use
            // the cached path instead.
            await ExecuteAfterNavigate(LoadEnterprisesWithNetworkUpdate);
        }

        private async Task LoadCachedEnterprises()
        {
            IsLoading = true;

            var items = await _containerService.GetEnterprisesAsync(CancellationToken.None);
            Items = new ObservableCollection<ContainerModel>(items);
            
            IsLoading = false;
        }

        private async Task LoadEnterprisesWithNetworkUpdate()
        {
			IsLoading = true;

			var items = await _containerService.GetEnterprisesWithNetworkUpdateAsync(CancellationToken.None);
			Items = new ObservableCollection<ContainerModel>(items);

			// Recorded only after a network-backed load has filled Items, never on cache-driven
			// reloads.
			SetLastLocation("ChangeEnterprise");

			IsLoading = false;
		}

        private async Task OnEnterpriseTapped(ContainerModel sender)
        {
            string path = "DocumentTree";
            // The tapped container travels to DocumentTree under the key "container".
            INavigationParameters navParams = new NavigationParameters();
            navParams.Add("container", sender);
            await NavigateAsync(path, navParams,null,true);
        }
	}
}
