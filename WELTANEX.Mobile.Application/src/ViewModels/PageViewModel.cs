/*
 * Base for page view models that adds login gating, event helpers and a record of where the user
 * last was. Services arrive through Unity property injection after construction, so constructors
 * can rely only on the navigation service. Subclasses call ExecuteAfterNavigate from their
 * navigation handlers; it loads the active user profile and then either runs the page's work or
 * opens Login. AddNavigationKey collects key/value pairs, SetLastLocation turns them into a query
 * string saved in CommonSettings, and RetrieveContainerIDFromLastNavigationUri reads a containerId
 * back out of that saved string.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Prism.Mvvm;
using Prism.Events;
using Prism.Navigation;
using System.Threading.Tasks;
using Unity;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Utilities;
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Services;

namespace WELTANEX.Mobile.Application.ViewModels
{
    public abstract class PageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// Starts true, so a page is gated by login unless a subclass sets AuthenticationRequired
        /// to false.
        /// </summary>
        private bool _authenticationRequired = true;
        private IAuthenticationService _authenticationService;
        private Dictionary<string, string> _navigationKeys;
        
        protected PageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }
        /// <summary>
        /// Navigation service used to navigate to other pages
        /// </summary>
        protected INavigationService NavigationService { get; }

        /// <summary>
        /// Service used for logging in the user
        /// </summary>
        [Dependency]
        public IAuthenticationService AuthenticationService
        {
            get => _authenticationService;
            set
            {
                // Re-injecting the same instance raises no PropertyChanged; the other settable
                // properties here follow the same pattern.
                if (Equals(_authenticationService, value)) return;
                _authenticationService = value;

                OnPropertyChanged(nameof(AuthenticationService));
            }
        }

        /// <summary>
        /// Like AuthenticationService, this is filled by the Unity container after the constructor
        /// runs, so it is null inside subclass constructors.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get => _eventAggregator;
            set
            {
                if (Equals(_eventAggregator, value)) return;
                _eventAggregator = value;

                OnPropertyChanged(nameof(EventAggregator));
            }
        }
        
        [Dependency]
        public IUserInteractionService UserInteractionService
        {
            get => _userInteractionService;
            set
            {
                if (Equals(_userInteractionService, value)) return;
                _userInteractionService = value;

                OnPropertyChanged(nameof(UserInteractionService));
            }
        }

        [Dependency]
        public ICommonSettings CommonSettings
        {
            get => _commonSettings;
            set
            {
                if (Equals(_commonSettings, value)) return;
                _commonSettings = value;

                OnPropertyChanged(nameof(CommonSettings));
            }
        }

        private UserProfileModel _currentUserProfile;
        private IEventAggregator _eventAggregator;
        private IUserInteractionService _userInteractionService;
        private ICommonSettings _commonSettings;

        protected UserProfileModel CurrentUserProfile
        {
            get => _currentUserProfile;
            set
            {
                if (Equals(_currentUserProfile, value)) return;
                _currentUserProfile = value;

                OnPropertyChanged(nameof(CurrentUserProfile));
            }
        }

        private INavigationParameters _navParams;
        protected INavigationParameters NavParams 
        {
            get => _navParams;
            set
            {
                if (Equals(_navParams, value)) return;
                _navParams = value;

                OnPropertyChanged(nameof(NavParams));
            }
        }

        /// <summary>
        /// Created on first use; SetLastLocation reads _navigationKeys directly only after this
        /// property has run through Any().
        /// </summary>
        private Dictionary<string, string> NavigationKeys => _navigationKeys ?? (_navigationKeys = new Dictionary<string, string>());

		/// <summary>
		/// Indicates whether authentication is required to navigate to this page
		/// </summary>
		protected bool AuthenticationRequired
        {
            get => _authenticationRequired;
            set
            {
                if (_authenticationRequired == value) return;
                _authenticationRequired = value;

                OnPropertyChanged(nameof(AuthenticationRequired));
            }
        }
        /// <summary>
        /// Add unique navigation keys to handle view state on resume
        /// </summary>
        protected void AddNavigationKey(string key, string value)
        {
            // A repeated key replaces its value, so each key appears once in the saved URI.
            if (NavigationKeys.ContainsKey(key))
            {
                NavigationKeys[key] = value;
            }
            else
            {
                NavigationKeys.Add(key, value);
            }
        }

        /// <summary>
        /// Navigates away from this view model, useful for clean up of singletons
        /// </summary>
        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
            Debug.WriteLine($"{GetType().Name}: OnNavigatedFrom");
        }

        /// <summary>
        /// Navigate to this from another page.
        /// </summary>
        /// <param name="parameters"></param>
        public virtual void OnNavigatingTo(INavigationParameters parameters)
        {
            Debug.WriteLine($"{GetType().Name}: OnNavigatingTo");
        }

        /// <summary>
        /// Navigate to this from another page
        /// </summary>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            Debug.WriteLine($"{GetType().Name}: OnNavigatedTo");
        }

        /// <summary>
        /// Navigate to the given page
        /// </summary>
        protected async Task NavigateAsync(Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = default, bool animated = true)
        {
            await NavigationService.NavigateAsync(uri, parameters, useModalNavigation, animated);
        }

        protected async Task NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = default, bool animated = true)
        {
            await NavigationService.NavigateAsync(name, parameters, useModalNavigation, animated);
        }

        /// <summary>
        /// Navigates back
        /// </summary>
        public async Task GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = default, bool animated = true)
        {
            await NavigationService.GoBackAsync(parameters, useModalNavigation, animated);
        }
        
        /// <summary>
        /// GetEvent returns the aggregator's shared instance of TEvent, so every subscriber to that
        /// event type receives the payload.
        /// </summary>
        protected void PublishEvent<TEvent, TRequestInfo>(TRequestInfo eventToPublish)
            where TEvent : PubSubEvent<TRequestInfo>, new()
        {
            EventAggregator.GetEvent<TEvent>().Publish(eventToPublish);
        }

        protected void SubscribeEvent<TEvent, TPayload>(Action<TPayload> action, Predicate<TPayload> filter)
            where TEvent : PubSubEvent<TPayload>, new()
        {
            // Handlers run on the publisher's thread. With keepSubscriberReferenceAlive set to
            // false, Prism holds the action weakly, so it stops firing once its target is
            // collected. The filter is checked for each payload before the action runs.
            EventAggregator.GetEvent<TEvent>().Subscribe(action, ThreadOption.PublisherThread, false, filter);
        }

        /// <summary>
        /// Turns the current navigation item and all its keys into our URI
        /// </summary>
        protected void SetLastLocation(string root)
        {
            // For example, root DocumentTree with keys containerId=X and mode=list gives
            // DocumentTree?containerId=X&mode=list, with pair order following the dictionary.
            // Values are not escaped, and with no keys the root is saved alone.
            var keysNavString = NavigationKeys.Any() ? $"?{string.Join("&", _navigationKeys.Select(x => $"{x.Key}={x.Value}"))}" : string.Empty;

            CommonSettings.LastNavigationUri = root + keysNavString;
        }

        /// <summary>
		/// Authenticates user and navigate to this
		/// </summary>
		protected async Task ExecuteAfterNavigate(Func<Task> executeAfter)
        {
            // Three outcomes are possible. A page needing login runs executeAfter only when a user
            // profile exists, and otherwise opens Login modally. A page not needing login runs
            // executeAfter directly.
            if (AuthenticationRequired)
            {
                var authenticated = await Authenticate();
                // When the user is authenticated but executeAfter is null, nothing further
                // happens.
                if (authenticated && executeAfter != null)
                {
                    await executeAfter();
                }
                else if (!authenticated)
                {
                    // User must authenticate to access this page
                    await NavigateAsync("Login", useModalNavigation: true, animated: false);
                }
            }
            else if (executeAfter != null)
            {
                await executeAfter();
            }
        }
        
        /// <summary>
		/// Authenticate the current user
        /// </summary>
		private async Task<bool> Authenticate()
        {
            // Assigning through the property raises change notification for CurrentUserProfile; a
            // null profile counts as not logged in.
            CurrentUserProfile = await AuthenticationService.GetActiveUserProfileAsync();

            return (CurrentUserProfile != null);
        }

        protected Guid RetrieveContainerIDFromLastNavigationUri()
        {
            var guid = Guid.Empty;
            // Without the marker the result is Guid.Empty, which callers can test for.
            if (!CommonSettings.LastNavigationUri.Contains("containerId=")) return guid;

            // 12 is the length of "containerId=" and 36 the length of a hyphenated Guid, so the
            // next 36 characters are taken whatever follows. Fewer than 36 remaining characters
            // make Substring throw ArgumentOutOfRangeException.
            var guidString = CommonSettings.LastNavigationUri.Substring(CommonSettings.LastNavigationUri.IndexOf("containerId=", StringComparison.Ordinal) + 12, 36);
            // A failed parse sets guid to Guid.Empty, so both returns give Empty on bad text.
            if (Guid.TryParse(guidString, out guid))
                return guid;

            return guid;
        }
    }
}
