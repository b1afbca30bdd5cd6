/*
 * Declares the login, logout and user-profile operations the app uses for authentication; the
 * browser-based methods take an IBrowser, such as the in-app login web view, that shows the
 * sign-in pages.
 */
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Models;
using IdentityModel.OidcClient.Browser;

namespace WELTANEX.Mobile.Application.Interfaces
{
    public interface IAuthenticationService
    {
        Task<AuthenticationTokenModel> RequestLoginAsync(IBrowser loginWebView);
        Task<UserProfileModel> GetActiveUserProfileAsync();
        Task<string> GetMostRecentUsernameAsync();
        Task LogOutCurrentUserAsync();
        Task<UserProfileModel> ExternalBrowserOauthAsync();
        Task<UserProfileModel> OpenBrowserOauthAsync(IBrowser loginWebView, bool isLogOut);
    }
}
