/*
 * Loads the user's favourites from the container service into a bindable collection on each
 * navigation to the page, setting loading and empty-state flags around the fetch. Tapping a
 * favourite copies its container fields into a container model and navigates to the document tree
 * with it. Removing a favourite is left to the service, and only its result is returned.
 */
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using WELTANEX.Mobile.Application.Interfaces;
using CALVINO.Core.Models;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.ViewModels
{
    public class FavouritesViewModel : PageViewModel
    {
        public ObservableCollection<FavouriteModel> Items
        {
            get => _items;
            set
            {
                if (Equals(_items, value)) return;
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// Passes through the shared offline setting and raises no change notification of its own,
        /// so the view sees a new value only when it reads the property again.
        /// </summary>
        public bool IsOffline { get => CommonSettings.OfflineMode; }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public bool AreNoFavourites
        {
            get => _areNoFavourites;
            set
            {
                if (_areNoFavourites == value) return;
                _areNoFavourites = value;
                OnPropertyChanged(nameof(AreNoFavourites));
            }
        }
        /// <summary>
        /// The command is created on first access and cached in the backing field, so every binding
        /// gets the same instance. Its parameter must be the tapped FavouriteModel.
        /// </summary>
        public ICommand FavouriteNavTappedCommand => _favouriteNavTappedCommand ?? (_favouriteNavTappedCommand = new Command<FavouriteModel>(async container => await OnFavouriteNavTapped(container)));

        private ObservableCollection<FavouriteModel> _items;
        private bool _isLoading;
        private readonly IContainerService _containerService;
        private ICommand _favouriteNavTappedCommand;
        private bool _areNoFavourites = false;

        public FavouritesViewModel(INavigationService navigationService, IContainerService containerService) : base(navigationService)
        {
            _containerService = containerService;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            Debug.WriteLine("FavouriteViewModel: OnNavigatedFrom");
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            Debug.WriteLine("FavouriteViewModel: OnNavigatedTo");
            await ExecuteAfterNavigate(LoadFavouritesAsync);
        }

        /// <summary>
        /// Items is replaced with a new collection built from the service's list instead of being
        /// edited in place, so the Items setter raises one change notification for the whole list.
        /// </summary>
        private async Task LoadFavouritesAsync()
        {
            IsLoading = true;
            // The empty-state flag is cleared first so that an old "no favourites" state is not
            // shown while the new list is being fetched.
            AreNoFavourites = false;

            // Get a list of favourites
            List<FavouriteModel> items = await _containerService.GetFavouritesAsync();

            // Create collection of favourites.
            Items = new ObservableCollection<FavouriteModel>(items);

            // Set empty state
            AreNoFavourites = items.Count == 0;

            // The empty-state flag has already been set from the fetched count: 0 items makes
            // AreNoFavourites true, and 3 items makes it false.
            IsLoading = false;
        }

        public async Task<bool> OnRemoveFavouriteTapped(FavouriteModel item)
        {
            // Returns false without calling the service when item is null; otherwise returns what
            // RemoveFavourite reports. Items is not changed here.
            bool isFavourite = false;
            if (item != null)
            {
                isFavourite = await _containerService.RemoveFavourite(item);
            }
            return isFavourite;
        }

        private async Task OnFavouriteNavTapped(FavouriteModel sender)
        {
            // The favourite's fields are mapped onto a new container: ContainerId becomes ID,
            // ContainerName becomes Name and IconType becomes ContainerType. The container is then
            // passed under the key container.
            var container = new ContainerModel()
            {
                ID = sender.ContainerId,
                Name = sender.ContainerName,
                ContainerType = sender.IconType
            };

            var navParams = new NavigationParameters()
            {
                {"container", container }
            };

            await NavigateAsync("DocumentTree", navParams);
        }
    }
}
