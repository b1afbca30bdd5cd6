/*
 * View model for the root navigation page; it only writes navigation events to the debug log. Its
 * title raises change notification only when the text changes under ordinal comparison. Its
 * navigation command throws NotSupportedException when executed.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Prism.Commands;
using Prism.Navigation;
using WELTANEX.Mobile.Application.Interfaces;
using CALVINO.Core.Models;
using Xamarin.Forms;
using Obratra.Mobile.Common.Extensions;
using WELTANEX.Mobile.Application.ViewModels;

namespace WELTANEX.Mobile.Application.Frame
{
    public class RootNavigationViewModel : PageViewModel
    {

        private string _title;


        public RootNavigationViewModel(INavigationService navigationService) : base(navigationService)
        {
            Debug.WriteLine("NavigationLandingViewModel.Construction");
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            Debug.WriteLine("RootNavigationViewModel.OnNavigatedFrom parameters:" + parameters.ForDebug());
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            Debug.WriteLine("RootNavigationViewModel.OnNavigatedTo parameters:" + parameters.ForDebug());
         
        }

        #region Properties

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new DelegateCommand is built on every read, so two reads return different instances.
        /// </summary>
        public ICommand NavigateCommand => new DelegateCommand(Navigate);

        private void Navigate()
        {
            throw new NotSupportedException();
        }

        public bool ClearNavigationStackOnNavigation => false;

        #endregion

    }
}
