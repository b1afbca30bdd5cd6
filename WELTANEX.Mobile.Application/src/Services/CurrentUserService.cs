/*
 * Holds the signed-in user's profile and mirrors it into the core context as an authentication
 * token model. A change in user ID replaces the profile, updates or logs out the core context, and
 * raises UserChanged. A token change under the same user ID updates the profile and the core
 * context silently.
 */
using System;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Events;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// This service wraps the ICoreContext's CurrentUser and is the preferred way to determine information about the current user
    /// </summary>
    public class CurrentUserService : ICurrentUserService
    {
        private UserProfileModel _currentUser;

        public event EventHandler<UserChangedEventArgs> UserChanged;

        /// <summary>
        /// Null when no user is set.
        /// </summary>
        public string CurrentUserId => _currentUser?.UserID;

        private ICoreContext _coreContext;

        public UserProfileModel CurrentUser
        {
            get
            {
                return _currentUser;
            }
            set
            {
                // Two nulls count as equal, so setting null again does nothing. Going from null to
                // a user, or from a user to null, counts as a change. Setting null logs the core
                // context out and raises UserChanged with a null ID.
                if (!AreProfileUserIdsEqual(_currentUser, value))
                {
                    _currentUser = value;
                    UpdateCoreContextCurrentUser(value);
                    UserChanged?.Invoke(this, new UserChangedEventArgs(_currentUser?.UserID));
                }
                else if (!AreTokensEqual(_coreContext.CurrentUser, value)) //since we changed the equal determination, cover for it in the case where the id hasn't changed, but the tokens have
                {
                    _currentUser = value;
                    UpdateCoreContextCurrentUser(value);
                }
            }
        }

        public CurrentUserService(ICoreContext coreContext)
        {
            _coreContext = coreContext;
        }

        private bool AreProfileUserIdsEqual(UserProfileModel a, UserProfileModel b)
        {
            if (a == null && b == null) return true;
            if (a == null || b == null) return false;
            return a.UserID == b.UserID;
        }

        private bool AreTokensEqual(AuthenticationTokenModel authTokenModel, UserProfileModel userProfileModel)
        {
            if (authTokenModel == null && userProfileModel?.Token == null) return true;
            if (authTokenModel == null || userProfileModel?.Token == null) return false;
            return authTokenModel.Token == userProfileModel.Token;
        }

        private void UpdateCoreContextCurrentUser(UserProfileModel profile)
        {
            if (profile == null)
            {
                _coreContext.Logout();
            }
            else
            {
                _coreContext.CurrentUser = UserProfileGetAuthModel(profile);
            }
        }

        /// <summary>
        /// Copies the token fields onto the given profile and returns that same instance; the
        /// profile is changed in place. The token's ID becomes the profile's UserID.
        /// </summary>
        public UserProfileModel UserProfileSetAuthModel(UserProfileModel profile, AuthenticationTokenModel authToken)
        {
            profile.UserID = authToken.ID;
            profile.AccessToken = authToken.AccessToken;
            profile.AccessTokenExpiration = authToken.AccessTokenExpiration;
            profile.RefreshToken = authToken.RefreshToken;
            profile.Token = authToken.Token;
            profile.IdToken = authToken.IdentityToken;

            return profile;
        }


        /// <summary>
        /// Inverse mapping that returns a new model: UserID maps to ID and IdToken maps to
        /// IdentityToken.
        /// </summary>
        public AuthenticationTokenModel UserProfileGetAuthModel(UserProfileModel profile)
        {
            return new AuthenticationTokenModel()
            {
                AccessToken = profile.AccessToken,
                AccessTokenExpiration = profile.AccessTokenExpiration,
                ID = profile.UserID,
                RefreshToken = profile.RefreshToken,
                Token = profile.Token,
                IdentityToken = profile.IdToken
            };
        }
    }
}
