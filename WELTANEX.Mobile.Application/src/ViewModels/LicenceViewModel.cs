/*
 * Backs the licence screen: it exposes the licence page address, built from the injected base URL,
 * and a command that navigates back.
 */
using Prism;
using Prism.Navigation;
using System.Diagnostics;
using System.Windows.Input;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Utilities;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.ViewModels
{
    public class LicenceViewModel : PageViewModel
    {
        private IBaseUrl _baseUrl;
        INavigationService _navigation;
        ICommand closeScreenCommand;
        public ICommand CloseScreenCommand
        {
            get
            {
                return closeScreenCommand;
            }
        }

        public string LicenceUrl
        {
            get
            {
                // The file name is appended with no separator, so the base URL must end with a
                // slash: a base of site/ gives site/licences.html. The address is rebuilt on every
                // read.
                return _baseUrl.Get() + "licences.html";
            }
        }


        public LicenceViewModel(
            INavigationService navigationService,
            IBaseUrl baseUrl) : base(navigationService)
        {
            _navigation = navigationService;
            _baseUrl = baseUrl;

            closeScreenCommand = new Command(Close);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            Debug.WriteLine("LicenceViewModel: OnNavigatedTo");
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            Debug.WriteLine("LicenceViewModel: OnNavigatedFrom");
        }

        void Close()
        {
            // GoBackAsync is not awaited, so the command returns before the back navigation
            // completes.
            _navigation.GoBackAsync();
        }
    }
}
