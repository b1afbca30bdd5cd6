/*
 * Turns sign-in tokens into stored user profiles and remembers who signed in last. A sign-in goes
 * through AuthModelToUserProfileAsync, which merges the token into the existing or a new profile
 * and adds names from the identity server, and then through SetLoggedInAsync, which saves the
 * profile and records the user id. At start-up, GetMostRecentlyLoggedInAsync switches to the
 * recorded user's database before reading from it. Reads go through the repository and writes go
 * through IUserProfileService.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using IdentityModel.Client;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;
using CALVINO.DataAccess.Repositories;
using CALVINO.DataAccess.Services;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Profiles are kept in their user's own database. The id of the user who signed in last is
    /// kept in the app settings, so that user's profile (and database) can be found again at the next
    /// start.
    /// </summary>
    public class UserProfileFacade : IUserProfileFacade
    {
        private const string MostRecentUserIdKey = "MostRecentUserId";

        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly IUserProfileRepository _userProfileRepository;
        private readonly IUserProfileService _userProfileService;
        private readonly ICurrentUserService _currentUserService;
        private readonly IDatabaseSetupService _databaseSetupService;
        private readonly IIdentityModelClientFactory _identityClientFactory;
        private readonly IAppSettingsService _appSettingsService;

        public UserProfileFacade(IUserProfileRepository userProfileRepository,
            IUserProfileService userProfileService,
            ICurrentUserService currentUserService,
            IDatabaseSetupService databaseSetupService,
            IIdentityModelClientFactory identityClientFactory,
            IAppSettingsService appSettingsService)
        {
            _userProfileRepository = userProfileRepository;
            _userProfileService = userProfileService;
            _currentUserService = currentUserService;
            _databaseSetupService = databaseSetupService;
            _identityClientFactory = identityClientFactory;
            _appSettingsService = appSettingsService;
        }

        /// <summary>
        /// Reads the profile from the current database, takes the user's name from the identity
        /// server's user info and saves the profile with the token.
        /// </summary>
        public async Task<UserProfileModel> AuthModelToUserProfileAsync(AuthenticationTokenModel authenticationTokenModel)
        {
            // Reads from whatever database is current at this moment. If no profile is found
            // there, an empty one is started and UpdateAuthentication fills it from the token.
            var profile = await _userProfileRepository.GetByUserIdAsync(authenticationTokenModel.ID) ?? new UserProfileModel();
            profile = UpdateAuthentication(profile, authenticationTokenModel);

            var userInfo = await HttpClient.GetUserInfoAsync(_identityClientFactory.GetUserInfoClient(authenticationTokenModel.AccessToken));
            // A failed user-info call leaves the earlier names in place, and the profile is still
            // saved. TryGet gives null for a missing claim, so a response without "name" clears
            // the stored name.
            if (!userInfo.IsError)
            {
                profile.Name = userInfo.TryGet("name");
                profile.Username = userInfo.TryGet("preferred_username");
            }

            await _userProfileService.SaveUserProfile(profile);
            return profile;
        }

        /// <summary>
        /// Opens the database of the user who signed in last.
        /// </summary>
        public async Task<UserProfileModel> GetMostRecentlyLoggedInAsync()
        {
            var userId = _appSettingsService.GetValueOrDefault(MostRecentUserIdKey, null);
            // SetLoggedInAsync has not recorded anyone yet, so the current database is left as it
            // is.
            if (userId == null) return null;

            // The switch must come first, because the repository reads from the current user's
            // database. If the recorded id has no profile, the method returns null but the switch
            // stays.
            _databaseSetupService.SetCurrentDatabaseUserId(userId);
            return await _userProfileRepository.GetByUserIdAsync(userId);
        }

        public async Task RemoveAuthenticationAsync(UserProfileModel activeUserProfile)
        {
            // Only the tokens are cleared. The profile and the last-user setting remain, so this
            // user is still found at the next start, but without tokens.
            activeUserProfile.Token = null;
            activeUserProfile.AccessToken = null;
            activeUserProfile.RefreshToken = null;
            activeUserProfile.IdToken = null;
            activeUserProfile.AccessTokenExpiration = DateTime.MinValue;
            await _userProfileService.SaveUserProfile(activeUserProfile);
        }

        public async Task SetLoggedInAsync(UserProfileModel userProfile)
        {
            await _userProfileService.SaveUserProfile(userProfile);
            // The id is recorded only after the save has completed, so a save that throws leaves
            // the previous last user in place.
            _appSettingsService.SaveAppSetting(MostRecentUserIdKey, userProfile.UserID);
        }

        public AuthenticationTokenModel UserProfileToAuthModel(UserProfileModel profile)
        {
            return _currentUserService.UserProfileGetAuthModel(profile);
        }

        public UserProfileModel UpdateAuthentication(UserProfileModel profile, AuthenticationTokenModel authToken)
        {
            return _currentUserService.UserProfileSetAuthModel(profile, authToken);
        }

        public void SetCurrentUser(UserProfileModel userProfile)
        {
            _currentUserService.CurrentUser = userProfile;
        }
    }
}
