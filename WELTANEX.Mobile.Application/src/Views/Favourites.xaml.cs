/*
 * Lists the user's favourites and lets each one be unfavourited from its star icon. The page keeps
 * a typed view model reference that is refreshed whenever the binding context changes. A star tap
 * hands the row's model to the view model, which returns whether the item is still a favourite.
 * That flag is stored on the model and picks the star image.
 */
using System;
using System.ComponentModel;
using Prism.Unity;
using WELTANEX.Mobile.Application.Utilities;
using WELTANEX.Mobile.Application.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using CALVINO.Core.Models;

namespace WELTANEX.Mobile.Application.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Favourites : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Null when the binding context is not a FavouritesViewModel, so the remove handler checks
        /// it first.
        /// </summary>
        private FavouritesViewModel viewModel;
        public Favourites()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            viewModel = BindingContext as FavouritesViewModel;
        }
        /// <summary>
        /// called when page binding is changed 
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            viewModel = BindingContext as FavouritesViewModel;
        }

        // Tab Header tap event
        public void Title_OnTapped(object sender, EventArgs e)
        {
            // Opening the menu this way relies on the app's main page being a MasterDetailPage.
            MasterDetailPage mainPage = (MasterDetailPage)Xamarin.Forms.Application.Current.MainPage;
            mainPage.IsPresented = true;
        }

        // Remove favorite button event
        public async void RemoveFav_OnTapped(object sender, EventArgs e)
        {
            // The tapped star is an SvgCachedImage whose binding context is the row's
            // FavouriteModel.
            FavouriteModel selectedItem = (sender as SvgCachedImage).BindingContext as FavouriteModel;

            if (viewModel != null && selectedItem != null)
            {
                // Make Selected Star filled
                selectedItem.IsFavourite = await viewModel.OnRemoveFavouriteTapped(selectedItem);

                // The result returned by the view model, not the tap itself, decides which star
                // image is shown.
                if (selectedItem.IsFavourite)
                {
                    ((SvgCachedImage)sender).Source = SVGResourcePaths.FavouriteChecked;
                }
                else
                {
                    ((SvgCachedImage)sender).Source = SVGResourcePaths.FavouriteUnchecked;
                }
            }
        }
    }
}
