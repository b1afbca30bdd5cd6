using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using CALVINO.Core.Models;

namespace WELTANEX.Mobile.Application.Interfaces
{
    /// <summary>
    /// Builds IdentityModel clients from the configured identity endpoints.
    /// </summary>
    public interface IIdentityModelClientFactory
    {
        /// <summary>
        /// Gets a token client to facilitate interfaces between the server OR the top-level IDP.
        /// This token-ish client does not handle the full authentication flow, only the user-input or backchannel
        /// </summary>
        TokenClient GetTokenClient();

        /// <summary>
        /// Gets a user info client to facilitate interfaces between the server OR the top-level IDP.
        /// Will cache the result as these can and likely will not be configured in run-time.
        /// </summary>
        UserInfoRequest GetUserInfoClient(string idToken);

        /// <summary>
        /// Client for asking the identity server whether a token is still active.
        /// </summary>
        IntrospectionClient GetIntrospectionClient();

        /// <summary>
        /// Gets a client options object to facilitate  look for endpoints and scopes for authenticating.
        /// Does not cache the results as may be configured in run-time and at the point of login.
        /// </summary>
        OidcClientOptions GetClientOptions(IBrowser webView, AuthService authService);
    }
}
