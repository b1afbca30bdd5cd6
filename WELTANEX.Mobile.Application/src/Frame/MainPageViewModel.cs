/*
 * Turns menu selections and published navigation requests into Prism navigation for the main page.
 * Selecting a menu item runs OnMasterItemSelectedCommand, which navigates under RootNavigation to
 * the item's Uri. A log-out item first clears the stored location, logs the user out, and then
 * passes a LogOut flag. OnNavigatedTo subscribes to MasterNavigationRequestEvent, so other code
 * can publish a Uri with parameters and this page navigates without modal presentation. An
 * incoming title parameter is shown with a fixed suffix.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Obratra.Mobile.Common.Extensions;
using PrismNav = Prism.Navigation;
using WELTANEX.Mobile.Application.Events;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Models;
using WELTANEX.Mobile.Application.ViewModels;
using WELTANEX.Mobile.Application.Views;
using CALVINO.Core.Models;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.Frame
{
    public class MainPageViewModel : PageViewModel
    {
        private string _title;
        private ICommand _onMasterItemSelectedCommand;

        #region Properties
        public string Title
        {
            get => _title;
            set
            {
                // The ordinal comparison skips the change notification when the value is
                // unchanged, including null to null.
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Created on first read and then cached, so every binding shares one command. The async
        /// lambda makes each execution fire and forget.
        /// </summary>
        public ICommand OnMasterItemSelectedCommand => _onMasterItemSelectedCommand ?? (
                                                           _onMasterItemSelectedCommand = new Command<MasterPageItem>(
                                                               async master =>
                                                                   await OnMasterItemSelected(master)));
        #endregion

        #region Constructor
        public MainPageViewModel(PrismNav.INavigationService navigationService) : base(navigationService)
        {
            Debug.WriteLine("MainPageViewModel.Construction");
        }

        public override void OnNavigatedFrom(PrismNav.INavigationParameters parameters)
        {
            Debug.WriteLine("MainPageViewModel.OnNavigatedFrom parameters:" + parameters.ForDebug());  
        }

        public override void OnNavigatedTo(PrismNav.INavigationParameters parameters)
        {
            Debug.WriteLine("MainPageViewModel.OnNavigatedTo parameters:" + parameters.ForDebug());

            // A title of "Home" becomes "Home and Prism". Without the key, Title keeps its current
            // value.
            if (parameters.ContainsKey("title")) Title = (string)parameters["title"] + " and Prism";

            // Removed before subscribing, so returning to this page keeps one handler.
            EventAggregator.GetEvent<MasterNavigationRequestEvent>().Unsubscribe(OnMasterNavigationRequest);
            EventAggregator.GetEvent<MasterNavigationRequestEvent>().Subscribe(OnMasterNavigationRequest);
        }
        #endregion

        #region Private Methods
        private async Task OnMasterItemSelected(MasterPageItem targetItem)
        {
            // A null selection does nothing.
            if (targetItem != null)
            {
                if (targetItem.IsLogOut)
                {
                   
                    // The stored location is cleared and the user is logged out before navigating,
                    // so the destination receives LogOut=true only after sign-out has finished.
                    SetLastLocation(String.Empty);
                    await AuthenticationService.LogOutCurrentUserAsync();
                    await NavigateAsync($"RootNavigation/{targetItem.Uri}", new PrismNav.NavigationParameters()
                    {
                        {
                            "LogOut",true
                        }
                    }, useModalNavigation: false);
                }
                else
                {
                    await NavigateAsync($"RootNavigation/{targetItem.Uri}", useModalNavigation: false);
                    
                }
            }        
        }

        /// <summary>
        /// This is an async void handler, so an exception from NavigateAsync is not returned to the
        /// code that published the event.
        /// </summary>
        private async void OnMasterNavigationRequest(MasterNavigationRequestInfo requestInfo)
        {
            await NavigateAsync(requestInfo.Uri, requestInfo.NavParams, useModalNavigation: false);
        }
        #endregion

    }
}
