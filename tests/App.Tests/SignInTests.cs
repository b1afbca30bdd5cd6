using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CALVINO.Core.Models;
using CALVINO.Core.Services.Interfaces;
using CALVINO.DataAccess.Services;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Prism;
using Prism.Ioc;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Services;
using WELTANEX.Mobile.Application.Views;
using Xunit;

namespace App.Tests
{
    public class SignInTests
    {
        static T Resolve<T>() => PrismApplicationBase.Current.Container.Resolve<T>();

        /// <summary>
        /// Pick an environment, tap Log in: the Login page runs the web login against the sign-in server and the app
        /// lands on the enterprise list from the server; the profile is kept in that user's own database.
        /// </summary>
        [Fact]
        public async Task SignInThroughTheWebLoginLandsOnTheEnterprises()
        {
            using (var device = new Device())
            {
                var screen = device.SignIn();

                Assert.IsType<ChangeEnterprise>(screen.Page);
                Assert.Contains("Northwind Construction", screen.Text);
                var profile = await Resolve<IUserProfileFacade>().GetMostRecentlyLoggedInAsync();
                Assert.Equal("dana", profile.Username);
                Assert.NotNull(profile.AccessToken);
                Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("WELTANEX_DATA_DIR"), profile.UserID + ".db3")));
            }
        }

        /// <summary>
        /// Menu, Log out: the session ends at the server (its access token is refused there), the app is back on the
        /// welcome screen, and Log in signs in again.
        /// </summary>
        [Fact]
        public async Task LogOutEndsTheSessionAtTheServerAndLogInWorksAgain()
        {
            using (var device = new Device())
            using (var http = new HttpClient())
            {
                device.SignIn();
                var token = (await Resolve<IUserProfileFacade>().GetMostRecentlyLoggedInAsync()).AccessToken;
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                Assert.NotEqual(HttpStatusCode.Unauthorized, (await http.GetAsync(new Uri(device.Server, "api/Profile"))).StatusCode);

                device.Do("menu");
                device.Do("tap", "Log out");
                Assert.IsType<WelcomeView>(device.Settle().Page);
                Assert.Equal(HttpStatusCode.Unauthorized, (await http.GetAsync(new Uri(device.Server, "api/Profile"))).StatusCode);

                Assert.IsType<ChangeEnterprise>(device.SignIn().Page);
            }
        }

        /// <summary>
        /// A refresh from a sign-in server that issues no new refresh token keeps the one the app holds.
        /// </summary>
        [Fact]
        public async Task RefreshWithoutANewRefreshTokenKeepsTheOldOne()
        {
            using (var device = new Device(false))
            {
                var identity = new WeltanexIdentityClientService(new AccessTokenOnlyClients(), Resolve<IUserProfileService>());
                var token = await identity.RefreshToken(new AuthenticationTokenModel { RefreshToken = "refresh-1" });
                Assert.Equal(("access-2", "refresh-1"), (token.AccessToken, token.RefreshToken));
            }
        }

        /// <summary>Identity clients whose token endpoint answers a refresh with an access token alone.</summary>
        sealed class AccessTokenOnlyClients : HttpMessageHandler, IIdentityModelClientFactory
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new StringContent("{\"access_token\":\"access-2\",\"token_type\":\"Bearer\",\"expires_in\":3600}", Encoding.UTF8, "application/json")
                });

            public TokenClient GetTokenClient() =>
                new TokenClient(new HttpClient(this), new TokenClientOptions { Address = "http://localhost/connect/token", ClientId = "WeltanexMobile" });

            public UserInfoRequest GetUserInfoClient(string idToken) => throw new NotSupportedException();

            public IntrospectionClient GetIntrospectionClient() => throw new NotSupportedException();

            public OidcClientOptions GetClientOptions(IBrowser webView, AuthService authService) => throw new NotSupportedException();
        }

        /// <summary>
        /// Offline, Login shows the offline error with Retry; back online, Retry signs in.
        /// </summary>
        [Fact]
        public void OfflineLoginShowsTheOfflineErrorAndRetrySignsInOnceOnline()
        {
            using (var device = new Device())
            {
                device.Do("network off");
                var screen = device.SignIn();
                Assert.IsType<Login>(screen.Page);
                Assert.Contains("You are offline", screen.Text);

                device.Do("network on");
                device.Do("tap", "Retry");
                Assert.IsType<ChangeEnterprise>(device.Settle().Page);
            }
        }

        /// <summary>
        /// The QA environments appear only after the title is tapped (activate) and then the data-centre label
        /// (enable). Picking one switches the API server and keeps its key, and a restart carries on in it.
        /// </summary>
        [Fact]
        public void QaEnvironmentsUnlockAndThePickedEnvironmentIsKept()
        {
            using (var device = new Device())
            {
                Assert.DoesNotContain("Europe QA", device.Do("tap", "Select your data centre").Text);
                device.Do("tap", "WELTANEX");
                device.Do("tap", "Select your data centre");
                device.Do("tap", "Europe QA");
                device.Do("tap", "Log in");
                Assert.IsType<ChangeEnterprise>(device.Settle().Page);
                Assert.Equal("emea-qa", Resolve<IEnvironmentSettings>().MostRecentEnvironmentKey);

                Assert.IsType<ChangeEnterprise>(device.Restart().Page);
                Assert.Equal("emea-qa", Resolve<IEnvironmentSettings>().MostRecentEnvironmentKey);
                Assert.Equal(device.Server, Resolve<IAPIService>().APIServerUri);
            }
        }

        /// <summary>
        /// Once unlocked, Debug opens DebugView from the welcome screen; its crash command records its telemetry event
        /// and then throws, which the host reports as a crash.
        /// </summary>
        [Fact]
        public void DebugViewCrashRecordsItsEventBeforeItThrows()
        {
            var log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("APPCENTER_LOG", log);
            try
            {
                using (var device = new Device(false))
                {
                    device.Do("tap", "WELTANEX");
                    device.Do("tap", "Select your data centre");
                    Assert.IsType<DebugView>(device.Do("tap", "Debug").Page);

                    device.Session.Execute("tap 1");
                    device.Session.Execute("wait");
                    Assert.Equal("I just don't care!", device.Crash?.Message);
                    Assert.Contains("DebugViewModel.SendCrashToHockeyApp", File.ReadAllText(log));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPCENTER_LOG", null);
                File.Delete(log);
            }
        }
    }
}
