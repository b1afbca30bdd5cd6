/*
 * Drives the start screen, where the user picks a server environment before logging in. QA and
 * staging environments are filtered out until a two-step unlock: ActivateQACommand sets a flag,
 * then EnableQACommand reloads the full list and shows the debug entry. Choosing an environment
 * switches to it and then opens Login or the document tree, depending on how this page was
 * reached. Navigation parameters can also forward straight to Login for log-out, or to
 * ChangeEnterprise.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Services;
using WELTANEX.Mobile.Application.Utilities;
using CALVINO.Core.Models;
using Prism.Mvvm;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WELTANEX.Mobile.Application.ViewModels
{
	public class WelcomeViewModel : BindableBase, INavigationAware, INavigatedAware
    {
		private INavigationService _navigationService;
		private EnvironmentService _environmentService;

		private bool _backToLogin;
		private bool _changeEnterprise;
		private bool _logOut;
		/// <summary>
		/// Set to true only by ActivateQACommand, and cleared on construction and when returning to
		/// login. EnableQAEnvironment does nothing while it is false.
		/// </summary>
		private bool _activateQAEnvironment;

		private bool _isDebugVisible;
		public bool IsDebugVisible
		{
			get => _isDebugVisible;
			set
			{
				if (_isDebugVisible == value) return;

				_isDebugVisible = value;
				OnPropertyChanged(nameof(IsDebugVisible));
			}
		}

		private IEnumerable<IEnvironment> _environments;
		public IEnumerable<IEnvironment> Environments
		{
			get => _environments;
			private set
			{
				if (Equals(_environments, value)) return;
				_environments = value;

				OnPropertyChanged(nameof(Environments));
			}
		}

		private bool _isEnabled = false;
		public bool IsEnabled
		{
			get => _isEnabled;
			set
			{
				if (_isEnabled == value) return;
				_isEnabled = value;
				OnPropertyChanged(nameof(IsEnabled));
			}
		}

		private IEnvironment _selectedEnvironment;
		public IEnvironment SelectedEnvironment
		{
			get{
				return _selectedEnvironment;
			}

			set
			{
				if (Equals(_selectedEnvironment, value)) return;
				_selectedEnvironment = value;

				OnPropertyChanged(nameof(SelectedEnvironment));

				((Command)LoginCommand).ChangeCanExecute();
			}
		}

		public ICommand EnableQACommand { get; }
		public ICommand ActivateQACommand { get; }
		private ICommand _loginCommand;
		/// <summary>
		/// Each read creates a new Command that runs NavigateToLoginAsync.
		/// </summary>
		public ICommand LoginCommand => _loginCommand = new Command(async () => await NavigateToLoginAsync());
		public ICommand ActivateDebugCommand { get; }
		public ICommand PrivacyNoticeCommand
		{
			get
			{
				// A new Command is built on each read; it opens the privacy page through the
				// system launcher without awaiting the launch.
				return new Command(() =>
				{
					Launcher.OpenAsync(new Uri("https://www.vendor.example/data-privacy-center"));
				});
			}
		}



		public WelcomeViewModel(
            INavigationService navigationService,
			EnvironmentService environmentService)
		{
			_navigationService = navigationService;
			_environmentService = environmentService;
			_activateQAEnvironment = false;

			Environments = _environmentService.GetEnvironments();
            // The full list is loaded and then QA and staging entries are removed, so they stay
            // hidden until EnableQAEnvironment runs.
            HideQAEnvironment();

			ActivateQACommand = new Command(ActivateQAEnvironment);
            EnableQACommand = new Command(EnableQAEnvironment);
			ActivateDebugCommand = new Command(async () => await NavigateToDebugScreen());
			IsDebugVisible = false;
            IsEnabled = false;
        }

		public async Task NavigateToLoginAsync()
		{
            if (SelectedEnvironment == null) return;

            // Switches before clearing the selection; clearing raises SelectedEnvironment change,
            // so the picker is empty on return.
            SelectedEnvironment.SwitchTo();
			SelectedEnvironment = null;

            // _backToLogin comes from the latest OnNavigatedTo. True opens Login modally;
            // otherwise the document tree opens.
            if (_backToLogin)
            {
                await _navigationService.NavigateAsync("Login", useModalNavigation: true, animated: false);
            } else {
                await _navigationService.NavigateAsync("DocumentTree", animated: false);
            }
		}

		public void OnNavigatedFrom(INavigationParameters parameters)
		{

		}

		public async void OnNavigatedTo(INavigationParameters parameters)
		{
			// A missing key leaves the flag false, so a plain arrival does no forwarding.
			parameters.TryGetValue("BackToLogin", out _backToLogin);
			parameters.TryGetValue("LogOut", out _logOut);

			if(_logOut)
			{
				await _navigationService.NavigateAsync("Login", new NavigationParameters { { "LogOut", true } });
			}

			parameters.TryGetValue("ChangeEnterprise", out _changeEnterprise);

			// LogOut and ChangeEnterprise are checked independently, so when both are present
			// Login is opened and then ChangeEnterprise.
			if (_changeEnterprise)		
			{
				await _navigationService.NavigateAsync("ChangeEnterprise");
			}

			if (_backToLogin)
			{
				// Returning to login re-locks the QA unlock and hides those entries again.
				_activateQAEnvironment = false;
				HideQAEnvironment();
			}
		}

		private void HideDemoEnvironment()
		{
			Environments = Environments.Where(env => env.Key != "demo");
		}

		private void HideQAEnvironment()
		{
			// Each Where wraps the previous sequence lazily, so the filters run whenever
			// Environments is enumerated. Of keys emea-qa, emea-rqa, emea-staging and any others,
			// only the others remain.
			Environments = Environments.Where(env => env.Key != "emea-qa");
			Environments = Environments.Where(env => env.Key != "emea-rqa");
			Environments = Environments.Where(env => env.Key != "emea-staging");
		}

        private void EnableQAEnvironment()
        {
            if (_activateQAEnvironment)
            {
                // Reloading from the service restores every entry the filters removed.
                Environments = _environmentService.GetEnvironments();
                IsDebugVisible = true;
                IsEnabled = false;
            }
        }

		private void ActivateQAEnvironment()
		{
			_activateQAEnvironment = true;
		}

		private async Task NavigateToDebugScreen()
		{
			await _navigationService.NavigateAsync("DebugView", animated: false);
		}

		public void OnNavigatingTo(INavigationParameters parameters) { }
    }
}
