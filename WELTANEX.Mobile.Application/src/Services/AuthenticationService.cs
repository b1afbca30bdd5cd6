using System;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Services;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Signs users in and out against the sign-in server the API server names. A signed-in user's
    /// profile is kept in that user's database and is the current user of the app and of the core
    /// context.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        private readonly WeltanexIdentityClientService _identityClientService;
        private readonly IIdentityModelClientFactory _identityClientFactory;
        private readonly IUserProfileService _userProfileService;
        private readonly IUserProfileFacade _userProfileFacade;
        private readonly ICurrentUserService _currentUserService;
        private readonly IDatabaseSetupService _databaseSetupService;
        private readonly ICookieCutter _cookieCutter;
        private readonly ISyncService _syncService;
        private readonly IDemoModeService _demoModeService;
        private readonly DemoDatabase _demoDatabase;

        public AuthenticationService(WeltanexIdentityClientService identityClientService,
            IIdentityModelClientFactory identityClientFactory,
            IUserProfileService userProfileService,
            IUserProfileFacade userProfileFacade,
            ICurrentUserService currentUserService,
            IDatabaseSetupService databaseSetupService,
            ICookieCutter cookieCutter,
            ISyncService syncService,
            IDemoModeService demoModeService,
            DemoDatabase demoDatabase)
        {
            _identityClientService = identityClientService;
            _identityClientFactory = identityClientFactory;
            _userProfileService = userProfileService;
            _userProfileFacade = userProfileFacade;
            _currentUserService = currentUserService;
            _databaseSetupService = databaseSetupService;
            _cookieCutter = cookieCutter;
            _syncService = syncService;
            _demoModeService = demoModeService;
            _demoDatabase = demoDatabase;
        }

        /// <summary>
        /// Runs the sign-in in the given browser; null when it gave no user. The user is not kept.
        /// </summary>
        public async Task<AuthenticationTokenModel> RequestLoginAsync(IBrowser loginWebView)
        {
            var authService = await _userProfileService.GetAuthLocationAsync();
            var oidcClient = new OidcClient(_identityClientFactory.GetClientOptions(loginWebView, authService));
            var result = await oidcClient.LoginAsync(new LoginRequest());
            if (result.IsError) return null;

            return await _identityClientService.BuildTokenModel(result, authService);
        }

        /// <summary>
        /// The signed-in user (or, after a restart, the user who signed in last), with an expired
        /// token refreshed; null when nobody is signed in or the token cannot be refreshed. In demo
        /// mode, the demo user of the demo database, without the sign-in server.
        /// </summary>
        public async Task<UserProfileModel> GetActiveUserProfileAsync()
        {
            if (_demoModeService.IsDemoMode)
            {
                var demoUser = await _demoDatabase.OpenAsync();
                _userProfileFacade.SetCurrentUser(demoUser);
                return demoUser;
            }

            var profile = _currentUserService.CurrentUser ?? await _userProfileFacade.GetMostRecentlyLoggedInAsync();
            if (profile?.AccessToken == null) return null;

            var token = _userProfileFacade.UserProfileToAuthModel(profile);
            if (!_identityClientService.IsTokenValid(token))
            {
                var refreshedToken = await _identityClientService.RefreshToken(token);
                if (refreshedToken == null) return null;

                profile = _userProfileFacade.UpdateAuthentication(profile, refreshedToken);
                await _userProfileFacade.SetLoggedInAsync(profile);
            }

            _userProfileFacade.SetCurrentUser(profile);
            return profile;
        }

        public async Task<string> GetMostRecentUsernameAsync()
        {
            var profile = await _userProfileFacade.GetMostRecentlyLoggedInAsync();
            return profile?.Username;
        }

        /// <summary>
        /// Ends the session at the server, then drops the user's tokens, the browser's cookies and
        /// the queued requests, and leaves the app without a current user. Logging out of demo mode
        /// ends it, with no server to tell.
        /// </summary>
        public async Task LogOutCurrentUserAsync()
        {
            if (_demoModeService.IsDemoMode)
            {
                _demoModeService.EndDemoMode();
                _userProfileFacade.SetCurrentUser(null);
                return;
            }

            var profile = _currentUserService.CurrentUser;
            if (profile != null)
            {
                try
                {
                    await _identityClientService.LoginOutAsync(profile.IdToken);
                }
                catch (Exception)
                {
                    // The server cannot be reached: the user is still signed out on this device.
                }
                await _userProfileFacade.RemoveAuthenticationAsync(profile);
            }

            _cookieCutter.ClearCookies();
            await _syncService.ClearAllRequests();
            _userProfileFacade.SetCurrentUser(null);
        }

        public async Task<UserProfileModel> ExternalBrowserOauthAsync()
        {
            var token = await _identityClientService.LoginAsync(await GetMostRecentUsernameAsync());
            if (token == null) return null;

            return await KeepSignedInAsync(token);
        }

        /// <summary>
        /// Signing out ends the browser's session at the server and always returns null.
        /// </summary>
        public async Task<UserProfileModel> OpenBrowserOauthAsync(IBrowser loginWebView, bool isLogOut)
        {
            if (isLogOut)
            {
                var oidcClient = await CreateOidcClientAsync(loginWebView);
                var profile = await _userProfileFacade.GetMostRecentlyLoggedInAsync();
                await oidcClient.LogoutAsync(new LogoutRequest { IdTokenHint = profile?.IdToken });
                return null;
            }

            var token = await RequestLoginAsync(loginWebView);
            if (token == null) return null;

            return await KeepSignedInAsync(token);
        }

        private async Task<OidcClient> CreateOidcClientAsync(IBrowser browser)
        {
            var authService = await _userProfileService.GetAuthLocationAsync();
            return new OidcClient(_identityClientFactory.GetClientOptions(browser, authService));
        }

        /// <summary>
        /// The user's own database is opened first, so the profile is read from and saved to it.
        /// </summary>
        private async Task<UserProfileModel> KeepSignedInAsync(AuthenticationTokenModel token)
        {
            _databaseSetupService.SetCurrentDatabaseUserId(token.ID);
            var profile = await _userProfileFacade.AuthModelToUserProfileAsync(token);
            await _userProfileFacade.SetLoggedInAsync(profile);
            _userProfileFacade.SetCurrentUser(profile);
            return profile;
        }
    }
}
