using System.Threading.Tasks;
using CALVINO.Core.Models;

namespace WELTANEX.Mobile.Application.Interfaces
{

    /// <summary>
    /// Talks to the identity server for login, token checks, refresh and logout.
    /// </summary>
    public interface IWeltanexIdentityClientService
    {
        /// <summary>
        /// previousUsername lets the last user's name be prefilled at login.
        /// </summary>
        Task<AuthenticationTokenModel> LoginAsync(string previousUsername);

        /// <summary>
        /// Returns true if the token is valid and there is connectivity, else false
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        bool IsTokenValid(AuthenticationTokenModel token);

        /// <summary>
        /// Return true if the token is assumed to be valid locally
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        bool IsTokenValidOffline(AuthenticationTokenModel token);

        /// <summary>
        /// Returns a new token, assuming the identity server performs the federation etc.
        /// </summary>
        /// <param name="token">The non-null token to be refreshed</param>
        /// <returns></returns>
        Task<AuthenticationTokenModel> RefreshToken(AuthenticationTokenModel token);

        /// <summary>
        /// Signs out the session identified by the local identity token.
        /// </summary>
        Task LoginOutAsync(string localIdentityToken);
    }
}
