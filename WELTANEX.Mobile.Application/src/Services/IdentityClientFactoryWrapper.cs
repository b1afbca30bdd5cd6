/*
 * Lets services hold a single identity client factory while the environment behind it changes.
 * Each call is passed straight to whatever ClientFactory holds at that moment, so a switch takes
 * effect on the next call.
 */
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using CALVINO.Core.Models;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// The app's one IIdentityModelClientFactory: forwards to the factory of the environment that
    /// WeltanexEnvironment.SwitchTo chose last.
    /// </summary>
    public class IdentityClientFactoryWrapper : IIdentityModelClientFactory
    {
        /// <summary>
        /// Null until it is first set, and each method here throws NullReferenceException while it
        /// is null.
        /// </summary>
        public IIdentityModelClientFactory ClientFactory { get; set; }

        public TokenClient GetTokenClient()
        {
            return ClientFactory.GetTokenClient();
        }

        public UserInfoRequest GetUserInfoClient(string idToken)
        {
            return ClientFactory.GetUserInfoClient(idToken);
        }

        public IntrospectionClient GetIntrospectionClient()
        {
            return ClientFactory.GetIntrospectionClient();
        }

        public OidcClientOptions GetClientOptions(IBrowser webView, AuthService authService)
        {
            return ClientFactory.GetClientOptions(webView, authService);
        }
    }
}
