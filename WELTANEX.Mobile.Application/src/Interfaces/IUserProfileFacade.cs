using System.Threading.Tasks;
using WELTANEX.Mobile.Application.Events;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;

namespace WELTANEX.Mobile.Application.Interfaces
{
    /// <summary>
    /// Provides a common interface for consuming and working with UserProfiles effectively.
    /// Will manage the AuthenticationTokenModel and the UserProfileModel, and keep them in step with each other.
    /// </summary>
    public interface IUserProfileFacade
    {
        /// <summary>
        /// Will convert the given authentication token model to an new or existing user profile.
        /// Note that regardless of the logged-in or logged-out state the profile will be set
        /// tp logged-in.
        /// This call will likely have an interface with the Identity Server to fetch the proper information.
        /// </summary>
        /// <param name="authenticationTokenModel">The authentication model to be converted to a new or existing profile.</param>
        /// <returns>The existing or new profile for the given token model.</returns>
        Task<UserProfileModel> AuthModelToUserProfileAsync(AuthenticationTokenModel authenticationTokenModel);

        /// <summary>
        /// Returns the userprofile (login information) of the most recently logged in user, 
        /// whether they are logged in or not.
        /// </summary>
        /// <returns>The profile of the last logged in user or null if there isn't one</returns>
        Task<UserProfileModel> GetMostRecentlyLoggedInAsync();

        /// <summary>
        /// Removes the given user's authentication information.
        /// NOTE: This is NOT the same as a formal log out and will not call the services, nor update their state.
        /// </summary>
        /// <param name="activeUserProfile">The user profile with auth information to be removed.</param>
        Task RemoveAuthenticationAsync(UserProfileModel activeUserProfile);

        /// <summary>
        /// Sets the given User Profile into the "logged-in" state and removes any timestamps so that it will always "stay" logged in.
        /// </summary>
        /// <param name="userProfile">User profile (logged-in or not) to be migrate to a logged-in state.</param>
        Task SetLoggedInAsync(UserProfileModel userProfile);

        /// <summary>
        /// Converts the given user profile to an Authentication Model, allows you to extract them separately if needed.
        /// If the profile does not include an authentication model, then one is created, but cannot be used.
        /// </summary>
        /// <param name="profile">The profile to convert from.</param>
        /// <returns>The AuthenticationTokenModel (existing or new) for the given profile.</returns>
        AuthenticationTokenModel UserProfileToAuthModel(UserProfileModel profile);

        /// <summary>
        /// Updates the user profile with the given authentication model.
        /// This is the effectively-preferred method of migrating an AuthenticationTokenModel into a UserProfile
        /// </summary>
        /// <param name="profile">The profile to store the new authentication model into</param>
        /// <param name="authToken">The authentication model to be stored into the profile.</param>
        /// <returns>The updated user profile.</returns>
        UserProfileModel UpdateAuthentication(UserProfileModel profile, AuthenticationTokenModel authToken);

        /// <summary>
        /// Sets the current user profile, Setting the static property and name published
        /// </summary>
        /// <param name="userProfile">User profile to set the value to.</param>
        void SetCurrentUser(UserProfileModel userProfile);
    }
}
