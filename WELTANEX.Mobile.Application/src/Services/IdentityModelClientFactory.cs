using System.Net.Http;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using CALVINO.Core.Models;
using CALVINO.DataAccess.Services;
using WELTANEX.Mobile.Application.Interfaces;

namespace WELTANEX.Mobile.Application.Services
{
    /// <summary>
    /// Identity clients of one environment. The sign-in server is the one the environment's API
    /// server names (AuthService); it is kept in the app settings when the client options are built,
    /// so the token clients, which are built without it, reach the same server after a restart.
    /// </summary>
    public class IdentityModelClientFactory : IIdentityModelClientFactory
    {
        /// <summary>
        /// Where the sign-in server sends the browser back to; LoginWebView and LoginViewModel wait
        /// for the same address.
        /// </summary>
        private const string RedirectUri = "https://localhost:44333/";
        private const string Scope = "openid profile offline_access";

        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly IAppSettingsService _appSettingsService;
        private readonly string _authorityKey;
        private readonly string _clientIdKey;

        public IdentityModelClientFactory(string environmentKey, IAppSettingsService appSettingsService)
        {
            _appSettingsService = appSettingsService;
            _authorityKey = "AuthServiceUrl-" + environmentKey;
            _clientIdKey = "AuthServiceClientId-" + environmentKey;
        }

        private string ClientId => _appSettingsService.GetValueOrDefault(_clientIdKey, null);

        /// <summary>
        /// IdentityServer's endpoint paths under the kept sign-in server.
        /// </summary>
        private string Endpoint(string path)
        {
            return _appSettingsService.GetValueOrDefault(_authorityKey, null)?.TrimEnd('/') + "/" + path;
        }

        public TokenClient GetTokenClient()
        {
            return new TokenClient(HttpClient, new TokenClientOptions { Address = Endpoint("connect/token"), ClientId = ClientId });
        }

        public UserInfoRequest GetUserInfoClient(string idToken)
        {
            return new UserInfoRequest { Address = Endpoint("connect/userinfo"), Token = idToken };
        }

        public IntrospectionClient GetIntrospectionClient()
        {
            return new IntrospectionClient(HttpClient, new IntrospectionClientOptions { Address = Endpoint("connect/introspect"), ClientId = ClientId });
        }

        public OidcClientOptions GetClientOptions(IBrowser webView, AuthService authService)
        {
            _appSettingsService.SaveAppSetting(_authorityKey, authService.AuthServiceUrl);
            _appSettingsService.SaveAppSetting(_clientIdKey, authService.ClientId);

            return new OidcClientOptions
            {
                Authority = authService.AuthServiceUrl,
                ClientId = authService.ClientId,
                Scope = Scope,
                RedirectUri = RedirectUri,
                PostLogoutRedirectUri = RedirectUri,
                Browser = webView
            };
        }
    }
}
