/*
 * Hosts an in-app web login that acts as the OIDC client's browser: InvokeAsync loads the start
 * URL and returns a task that the navigating handler later completes. Each navigation is checked
 * against RedirectUrl first, then PortalUrl; a match settles the pending task and cancels that
 * navigation. Finished page loads are passed on to OnLoaded subscribers.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using WELTANEX.Mobile.Application.Interfaces;
using Xamarin.Forms;
using IdentityModel.OidcClient.Browser;

namespace WELTANEX.Mobile.Application.Auth
{
    public class LoginWebView : WebView, ILoginView
    {
        /// <summary>
        /// Two-way bindable so the hosting page can bind the portal address; OnNavigating treats an
        /// exact match with it as a failed login.
        /// </summary>
        public static readonly BindableProperty PortalUrlProperty =
            BindableProperty.Create(nameof(PortalUrl), typeof(string), typeof(LoginWebView), default(string), BindingMode.TwoWay);

        public static readonly BindableProperty RedirectUrlProperty =
            BindableProperty.Create(nameof(RedirectUrl), typeof(string), typeof(LoginWebView), default(string), BindingMode.TwoWay);

        /// <summary>
        /// Created fresh by each InvokeAsync call and completed by OnNavigating; the returned task
        /// stays pending until a navigation matches one of the two addresses.
        /// </summary>
        private TaskCompletionSource<BrowserResult> _tcs;

        public event EventHandler<WebNavigatedEventArgs> OnLoaded;

        public string PortalUrl
        {
            get { return (string)GetValue(PortalUrlProperty); }
            set
            {
                // The ordinal comparison skips setting an unchanged value, so no change
                // notification is raised for it.
                if (string.Equals(PortalUrl, value, StringComparison.Ordinal)) return;
                SetValue(PortalUrlProperty, value);
                OnPropertyChanged(nameof(PortalUrl));
            }
        }

        public string RedirectUrl
        {
            get { return (string)GetValue(RedirectUrlProperty); }
            set
            {
                if (string.Equals(RedirectUrl, value, StringComparison.Ordinal)) return;
                SetValue(RedirectUrlProperty, value);
                OnPropertyChanged(nameof(RedirectUrl));
            }
        }
        /// <summary>
        /// The app's redirect address; the page binds the same address to RedirectUrl, which
        /// OnNavigating looks for as a substring of each navigated URL.
        /// </summary>
        public string _redirectUrl = "https://localhost:44333/";

        public LoginWebView()
        {
            PortalUrl = string.Empty;
            RedirectUrl = string.Empty;

            Navigating += OnNavigating;
            Navigated += OnNavigated;
        }

        private void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            OnLoaded?.Invoke(sender, e);
            Debug.WriteLine($"OnNavigated in LoginWebView hit with URL {e.Url}");
        }

        private void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            Debug.WriteLine($"OnNavigating in LoginWebView hit with URL {e.Url}");

            // This is a substring match, so a redirect that carries query parameters after the
            // address still matches; the whole URL becomes the response for the OIDC client to
            // parse.
            if (e.Url.Contains(RedirectUrl))
            {
                Debug.WriteLine($"Login was sucessful, sending up the invoke results");
                _tcs.TrySetResult(new BrowserResult { ResultType = BrowserResultType.Success, Response = e.Url });
                // Cancelling keeps the web view from loading the redirect address itself.
                e.Cancel = true;
            }
            else if (e.Url.Equals(PortalUrl))
            {
                Debug.WriteLine($"We're trying to get to web uri.. User clicked too many times");
                // TrySetResult ignores the call if a result was already set, so a later match
                // after completion does not throw.
                _tcs.TrySetResult(new BrowserResult
                {
                    ResultType = BrowserResultType.UnknownError,
                    Response = "Navigated to WELTANEX URI Navigated",
                    Error = "User invoked login too many times. Tried to authenticate with web."
                });
                e.Cancel = true;
            }
        }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, System.Threading.CancellationToken cancellationToken = default)
        {
            _tcs = new TaskCompletionSource<BrowserResult>();
            // Source is set on the main thread because the web view is a UI element; the task
            // source is created first, so a navigation that fires early finds it.
            Device.BeginInvokeOnMainThread(
                () =>
                {
                    Source = options.StartUrl;
                });

            // ConfigureAwait(false) lets the caller resume without needing the UI thread.
            return await _tcs.Task.ConfigureAwait(false);
        }
    }
}
