/*
 * Signs users in and out through an OpenID Connect client that is built on each call. It uses the
 * factory's options, the resolved IBrowser and the auth location from the user profile service.
 * LoginAsync shows a visible browser login. BuildTokenModel then reads the sub claim as the login
 * id and gets the profile id either from a profile lookup (VID) or from the ProfileID claim. Token
 * checks use Xamarin.Essentials connectivity: offline, any token with a refresh token counts as
 * valid, and RefreshToken returns null without contacting the server.
 */
using System;
using IdentityModel.OidcClient;
using WELTANEX.Mobile.Application.Interfaces;
using CALVINO.Core.Models;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using IdentityModel.Client;
using CALVINO.DataAccess.Services;
using System.Security.Cryptography;
using Xamarin.Essentials;
using Prism.Ioc;
using Prism;
using Prism.Unity;

namespace WELTANEX.Mobile.Application.Services
{
    public class WeltanexIdentityClientService : IWeltanexIdentityClientService
    {
        IIdentityModelClientFactory _idClientFactory;
        readonly IContainerProvider _container;
        readonly IUserProfileService _userProfileService;
        public WeltanexIdentityClientService(IIdentityModelClientFactory idClientFactory, IUserProfileService userProfileService)
        {
            _idClientFactory = idClientFactory;
            // Taken from the running Prism application; IBrowser is resolved from it on each login
            // and logout call.
            _container = PrismApplicationBase.Current.Container;
            _userProfileService = userProfileService;
        }


        public async Task<AuthenticationTokenModel> LoginAsync(string previousUsername)
        {
            var authService = await _userProfileService.GetAuthLocationAsync();
            var result = await ShowExternalBrowser(previousUsername, authService);
            // An error result from the browser login returns null instead of a token model.
            if (result.IsError)
            {
                return null;
            }
            return await BuildTokenModel(result, authService);
        }

        public async Task LoginOutAsync(string localIdentityToken)
        {
            var webView = _container.Resolve<IBrowser>();
            
            var authService = await _userProfileService.GetAuthLocationAsync();

            var localOptions = _idClientFactory.GetClientOptions(webView, authService);
            var oidcClient = new OidcClient(localOptions);
            
            var requestlogout = new LogoutRequest()
            {
                BrowserDisplayMode = DisplayMode.Hidden,
                IdTokenHint = localIdentityToken,
            };

            string idServerLogout = "https://localhost:44333/";

            oidcClient.Options.PostLogoutRedirectUri = idServerLogout;
            // These are the settings for a non-VID service: redirect to the authority, then return
            // to the fixed logout address.
            oidcClient.Options.RedirectUri = localOptions.Authority;


            //Validate an auth client type to devreimine if there more options like VID 
            if (IsVID(authService))
            {
                // For VID, the redirect becomes the authority followed by connect/endsession, with
                // the identity token and the fixed logout address as query values. The separate
                // post-logout URI is then cleared.
                string redirectUri= string.Format("{0}connect/endsession?id_token_hint={1}&post_logout_redirect_uri={2}",localOptions.Authority,localIdentityToken, idServerLogout);
                oidcClient.Options.RedirectUri = redirectUri;
                oidcClient.Options.PostLogoutRedirectUri = "";
            }

        
            await oidcClient.LogoutAsync(requestlogout);        
        }

        private async Task<LoginResult> ShowExternalBrowser(string previousUsername, AuthService authService)
        {
            var webView = _container.Resolve<IBrowser>();

            var localOptions = _idClientFactory.GetClientOptions(webView,authService);

            var oidcClient = new OidcClient(localOptions);

            // The previous user name and a login prompt value are sent as back-channel extra
            // parameters, which travel on the token request.
            var request = new LoginRequest
            {
                BrowserDisplayMode = DisplayMode.Visible,
                BackChannelExtraParameters = new System.Collections.Generic.Dictionary<string, string> {{"username", previousUsername}, {"promptValue", "login"}},
            };
            return await oidcClient.LoginAsync(request);
        }

        internal async Task<AuthenticationTokenModel> BuildTokenModel(LoginResult result, AuthService authService)
        {
            // A missing sub claim makes FindFirst return null, and reading Value then throws
            // NullReferenceException.
            var loginId = result.User.FindFirst("sub").Value;
            string profileId = "";
            if(IsVID(authService))
            {
                // The VID path needs a profile lookup made with the new access token. The login id
                // must be a Guid string, or the Guid constructor throws.
                var profile = await _userProfileService.GetProfileLoginAsync(new Guid(loginId), result.AccessToken);
                profileId = profile.ProfileID.ToString();
            }
            else
            {
                profileId = result.User.FindFirst("ProfileID").Value;
            }
            // Guid.Parse throws FormatException if the profile id, from the claim or from the
            // lookup, is not a valid Guid.
            var tokenModel = new AuthenticationTokenModel
            {
                ID = loginId,
                Token = result.AccessToken,
                RefreshToken = result.RefreshToken,
                AccessToken = result.AccessToken,
                AccessTokenExpiration = result.AccessTokenExpiration,
                ProfileId = Guid.Parse(profileId),
                IdentityToken = result.IdentityToken
            };
            return tokenModel;
        }

        /// <summary>
        /// Any client id containing "WeltanexMobile-local" counts as VID; a null service or client
        /// id counts as not VID.
        /// </summary>
        private bool IsVID(AuthService authService)
        {
            if (authService != null && authService.ClientId != null &&
                authService.ClientId.Contains("WeltanexMobile-local"))
            {
                return true;
            }
            return false;
        }

        public bool IsTokenValid(AuthenticationTokenModel token)
        {
            if (token.AccessToken == null) return false;

            // Offline, the expiry time is not checked; a token counts as valid whenever it holds a
            // refresh token.
            if (IsOffline())
            {
                return IsTokenValidOffline(token);
            }

            // Compared in local time, which matches how RefreshToken stores the expiry using
            // DateTime.Now.
            return DateTime.Now < token.AccessTokenExpiration;
        }

        private bool IsAuthServerDown(TokenIntrospectionResponse response)
        {
            return response.IsError && response.Raw == null;
        }


        private bool IsOffline()
        {
            return Connectivity.NetworkAccess == NetworkAccess.None;
        }

        public bool IsTokenValidOffline(AuthenticationTokenModel token)
        {
            return token.RefreshToken != null;
        }

        public async Task<AuthenticationTokenModel> RefreshToken(AuthenticationTokenModel token)
        {
            // Offline, the method returns null and leaves the passed token untouched.
            if (IsOffline()) return null;

        
            var tokenClient = _idClientFactory.GetTokenClient();
            var response = await tokenClient.RequestRefreshTokenAsync(token.RefreshToken);
            // An error response also returns null and leaves the passed token unchanged.
            if (response.IsError) return null;

            // The passed token is updated in place and returned, so the caller's existing
            // reference sees the new values. For example, ExpiresIn 3600 sets the expiry one hour
            // from now.
            token.Token = response.AccessToken;
            token.AccessToken = response.AccessToken;
            token.AccessTokenExpiration = DateTime.Now.AddSeconds(response.ExpiresIn);
            // Replaced together with the access token when the server issues a new refresh token;
            // a server that issues none keeps the old one valid.
            token.RefreshToken = response.RefreshToken ?? token.RefreshToken;

            return token;
        }
    }
}
