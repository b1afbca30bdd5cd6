/*
 * Runs sign-in through an OAuth flow provided by the authentication service, either inside the
 * page's embedded web view or in an external browser. Each navigation to the page starts the
 * embedded flow, passing a LogOut flag when parameters are given. The offline state, a failed
 * login or the returned profile then decides which flags and status text the view sees. A null
 * profile sends the user to the welcome view, marked as coming back from login; a profile returns
 * to the previous page. IsErrorVisible controls whether the retry command can run, and retry
 * reruns the embedded flow without logout.
 */
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using WELTANEX.Mobile.Application.Exceptions;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Localization;
using CALVINO.Core.Services.Interfaces;
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Services;
using CALVINO.Core;
using WELTANEX.Mobile.Application.Utilities;
using Obratra.Mobile.Telemetry;
using Xamarin.Essentials;
using System.Diagnostics;
using WELTANEX.Mobile.Application.Models;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.ViewModels
{
    public class LoginViewModel : BindableBase, INavigationAware
    {
        private readonly IAuthenticationService _authenticationService;
        private readonly INavigationService _navigationService;
        private readonly IAPIService _apiService;

        private CancellationTokenSource _cancelDemandExternalLogin;
        bool _isErrorVisible;

        private string _dataCenter;
        private bool _isLoginErrorLabelVisible;
        private string _portalUrl;
        private string _redirectUrl;
        /// <summary>
        /// Must be assigned before DemandInternalBrowserLogin reaches its online branch, because
        /// that branch reads View.WebView.
        /// </summary>
        private ILoginPageView _view;
        private ICommand _goBackCommand;
        private ICommand _changeDatacenterCommand;
        private ICommonSettings _commonSettings;
        private IEnvironmentSettings _environmentSettings;
        private string _statusText;
        private bool _isLoggingIn;
        private ICommand _retryCommand;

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
        public string DataCenter
        {
            get => _dataCenter;
            set
            {
                if (string.Equals(_dataCenter, value, StringComparison.Ordinal)) return;
                _dataCenter = value;
                OnPropertyChanged(nameof(DataCenter));
            }
        }
        public bool IsLoginWebViewVisible
        {
            get => _isLoginWebViewVisible;
            set
            {
                if (_isLoginWebViewVisible == value) return;
                _isLoginWebViewVisible = value;
                OnPropertyChanged(nameof(IsLoginWebViewVisible));
            }
        }
        public bool IsLoginErrorLabelVisible
        {
            get => _isLoginErrorLabelVisible;
            set
            {
                if (_isLoginErrorLabelVisible == value) return;
                _isLoginErrorLabelVisible = value;
                OnPropertyChanged(nameof(IsLoginErrorLabelVisible));
            }
        }
        public string PortalUrl
        {
            get => _portalUrl;
            set
            {
                if (string.Equals(_portalUrl, value, StringComparison.Ordinal)) return;
                _portalUrl = value;
                OnPropertyChanged(nameof(PortalUrl));
            }
        }
        public string RedirectUrl
        {
            get => _redirectUrl;
            set
            {
                if (string.Equals(_redirectUrl, value, StringComparison.Ordinal)) return;
                _redirectUrl = value;
                OnPropertyChanged(nameof(RedirectUrl));
            }
        }
        public ILoginPageView View
        {
            get => _view;
            set
            {
                if (Equals(_view, value)) return;
                _view = value;
                OnPropertyChanged(nameof(View));
            }
        }

        public ICommand GoBackCommand
        {
            get => _goBackCommand;
            set
            {
                if (Equals(_goBackCommand, value)) return;
                _goBackCommand = value;
                OnPropertyChanged(nameof(GoBackCommand));
            }
        }

        public ICommand ChangeDatacenterCommand
        {
            get => _changeDatacenterCommand;
            set
            {
                if (Equals(_changeDatacenterCommand, value)) return;
                _changeDatacenterCommand = value;
                OnPropertyChanged(nameof(ChangeDatacenterCommand));
            }
        }

        public ICommonSettings CommonSettings
        {
            get => _commonSettings;
            set
            {
                if (Equals(_commonSettings, value)) return;
                _commonSettings = value;
                // IsOffline reads these settings, so replacing them also announces IsOffline.
                OnPropertyChanged(nameof(IsOffline));
                OnPropertyChanged(nameof(CommonSettings));
            }
        }

        public IEnvironmentSettings EnvironmentSettings
        {
            get => _environmentSettings;
            set
            {
                if (Equals(_environmentSettings, value)) return;
                _environmentSettings = value;
                OnPropertyChanged(nameof(EnvironmentSettings));
            }
        }

        /// <summary>
        /// True when offline mode is on in the settings or the device reports no network access at
        /// all. A local-only or constrained connection counts as online.
        /// </summary>
        public bool IsOffline { get => CommonSettings.OfflineMode || Connectivity.NetworkAccess == NetworkAccess.None; }

        /// <summary>
        /// Starts true so that the page shows its loading state before the first login attempt
        /// clears it.
        /// </summary>
        private bool _isLoading = true;
        private bool _isLoginWebViewVisible = false;
        public LoginViewModel(

            IAuthenticationService authenticationService,
            INavigationService navigationService,
            ICommonSettings commonSettings,
            IEnvironmentSettings environmentSettings,
            IAPIService apiService)
        {
            _navigationService = navigationService;
            _authenticationService = authenticationService;
            _apiService = apiService;
            CommonSettings = commonSettings;
            EnvironmentSettings = environmentSettings;

            // RetryCommand must exist before anything sets IsErrorVisible, because that setter
            // casts it to Command and calls ChangeCanExecute. The canExecute lambda allows a retry
            // only while the error is visible, and a retry always runs the embedded flow as a
            // plain login, not a logout.
            RetryCommand = new Command(async () => await DemandInternalBrowserLogin(false), () => IsErrorVisible);

            RedirectUrl = "https://localhost:44333/";

            ChangeDatacenterCommand = new Command(ChangeDatacenterCommandAction);
            GoBackCommand = new Command(GotoIntroScreenCommandAction);

            // The selected data center starts as the environment used most recently, as recorded
            // in the environment settings.
            DataCenter = EnvironmentSettings.MostRecentEnvironmentKey;
        }

        private async void GotoIntroScreenCommandAction()
        {
            await _navigationService.NavigateAsync("DocumentTree", null, true);
        }

        private async void ChangeDatacenterCommandAction(object obj)
        {
            // Goes to the welcome view by way of the main page and root navigation path, with the
            // fourth argument false. The command parameter is ignored.
            await _navigationService.NavigateAsync("MainPage/RootNavigation/WelcomeView", null, null, false);
        }

        public string StatusText
        {
            get => _statusText;
            set
            {
                if (string.Equals(_statusText, value, StringComparison.Ordinal)) return;
                _statusText = value;
                OnPropertyChanged(nameof(StatusText));
            }
        }

        public bool IsLoggingIn
        {
            get => _isLoggingIn;
            set
            {
                if (_isLoggingIn == value) return;
                _isLoggingIn = value;
                OnPropertyChanged(nameof(IsLoggingIn));
            }
        }

        public bool IsErrorVisible
        {
            get
            {
                return _isErrorVisible;
            }

            set
            {
                if (_isErrorVisible == value) return;
                _isErrorVisible = value;
                // RaisePropertyChanged takes the property name from its caller. ChangeCanExecute
                // makes the retry control query IsErrorVisible again.
                RaisePropertyChanged();
                ((Command)RetryCommand).ChangeCanExecute();
            }
        }

        public ICommand RetryCommand
        {
            get => _retryCommand;
            private set
            {
                if (Equals(_retryCommand, value)) return;
                _retryCommand = value;
                OnPropertyChanged(nameof(RetryCommand));
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            Debug.WriteLine("LoginViewModel: OnNavigatedFrom");
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            Debug.WriteLine("LoginViewModel: OnNavigatedTo");
            // Posted to the main thread because the flag drives the UI. The login below starts
            // without waiting for that update.
            Device.BeginInvokeOnMainThread(() => { IsLoading = true; });

            bool isLogout = false;

            // Any non-empty parameter set is read for a bool under LogOut. With no parameters, the
            // flow runs as a normal login.
            if (parameters.Count > 0)
            {
                isLogout = (bool)parameters["LogOut"];
            }

            await DemandInternalBrowserLogin(isLogout);
        }

        public async Task DemandInternalBrowserLogin(bool isLogout)
        {
            _cancelDemandExternalLogin = new CancellationTokenSource();

            IsErrorVisible = false;

            // When offline, no browser is opened: the error state and its retry option are shown,
            // loading ends, and the offline message becomes the status.
            if (IsOffline)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsLoginWebViewVisible = false;
                    IsErrorVisible = true;
                    IsLoading = false;
                });
                // StatusText is set directly here, while the flags above are posted to the main
                // thread, so the text can appear before the flags change.
                StatusText = AppResources.OfflineError;
                return;

            }

            try
            {
                // The web view is made visible before the authentication service is given
                // View.WebView, so the OAuth page loads into a control that is already shown.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsLoginWebViewVisible = true;
                    IsLoading = false;
                });
                UserProfileModel userprof = await _authenticationService.OpenBrowserOauthAsync(View.WebView, isLogout);
                if (userprof == null)
                {
                    // A null profile opens the welcome view with the BackToLogin=true query and
                    // the third argument true. A profile returns to the previous page with
                    // ChangeEnterprise set to true.
                    await _navigationService.NavigateAsync("WelcomeView?BackToLogin=true", null, true);
                }
                else
                {
                    await _navigationService.GoBackAsync(new NavigationParameters { { "ChangeEnterprise", true } });
                }
            }
            catch (Exception)
            {
                // Any failure, whether from the service or from the navigation above, hides the
                // web view and shows the login error. Through IsErrorVisible, this also enables
                // RetryCommand.
                Device.BeginInvokeOnMainThread(() =>
                {

                    StatusText = AppResources.LoginError;
                    IsErrorVisible = true;
                    IsLoginWebViewVisible = false;
                    IsLoading = false;
                });
            }
        }

        public async Task DemandExternalBrowserLogin()
        {
            _cancelDemandExternalLogin = new CancellationTokenSource();

            IsErrorVisible = false;

            try
            {
                // Unlike the embedded flow, this checks neither IsOffline nor the web view and
                // loading flags, and a successful login goes back without the ChangeEnterprise
                // parameter.
                UserProfileModel userprof = await _authenticationService.ExternalBrowserOauthAsync();
                if (userprof == null)
                {
                    await _navigationService.NavigateAsync("WelcomeView?BackToLogin=true", null, true);
                }
                else
                {
                    await _navigationService.GoBackAsync();
                }
            }
            catch (Exception)
            {
                // These properties are set on the calling thread instead of being posted to the
                // main thread as in the embedded flow.
                StatusText = AppResources.LoginError;
                IsErrorVisible = true;
            }
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            Debug.WriteLine("LoginViewModel: OnNavigatingTo");
        }
    }
}
