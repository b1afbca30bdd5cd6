using System;
using WELTANEX.Mobile.Application.Events;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;

namespace WELTANEX.Mobile.Application.Interfaces
{
    /// <summary>
    /// Allows us to have a single view of who the current user is via the ID.  
    /// Called by the ICurrentUserService
    /// </summary>
    public interface ICurrentUserService
    {
        /// <summary>
        /// Raised when the signed-in user changes so dependent state can be rebuilt for the new
        /// user.
        /// </summary>
        event EventHandler<UserChangedEventArgs> UserChanged;

        /// <summary>
        /// Allows to get the id of the current user.  Null if the user is not logged in.
        /// read from cache for login changes from other applications.
        /// </summary>
         string CurrentUserId { get; }

        /// <summary>
        /// Allows us to get the information about the current user.  Null if the user 
        /// is not logged in.  Read from cache for login changes from other applications.
        /// </summary>
        UserProfileModel CurrentUser { get; set; }

        /// <summary>
        ///  Converts a UserProfileModel and an AuthenticationTokenModel to a complete UserProfileModel
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="authToken"></param>
        /// <returns></returns>

        UserProfileModel UserProfileSetAuthModel(UserProfileModel profile, AuthenticationTokenModel authToken);

        /// <summary>
        /// Converts UserProfileModel to AuthenticationTokenModel
        /// This method allows us to make the user profile a complete
        /// definition of the user token and user 
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        AuthenticationTokenModel UserProfileGetAuthModel(UserProfileModel profile);
    }
}
