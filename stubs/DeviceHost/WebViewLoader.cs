// Stand-in for the Android WebView renderer: loads a WebView's URL source through the headless browser, one hop
// at a time, raising Navigating (a cancelled hop stops the load) and Navigated on the UI thread at each hop, and
// keeps the page's text for the screen.
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DeviceHost
{
    public static class WebViewLoader
    {
        sealed class State
        {
            public WebViewSource Loaded;
            public CancellationTokenSource Cancel;
            public string Url;
            public string Text = string.Empty;
        }

        static readonly ConditionalWeakTable<WebView, State> States = new ConditionalWeakTable<WebView, State>();
        static int _loading;

        /// <summary>
        /// Loads still running.
        /// </summary>
        public static bool IsLoading => Volatile.Read(ref _loading) > 0;

        /// <summary>
        /// Called on the UI thread for each web view on screen: from then on, the view loads its source whenever it
        /// is set, and a source not loaded yet is loaded now.
        /// </summary>
        public static void Attach(WebView web)
        {
            if (!States.TryGetValue(web, out var state))
            {
                state = new State();
                States.Add(web, state);
                web.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == WebView.SourceProperty.PropertyName)
                        Load(web, state);
                };
            }
            if (!ReferenceEquals(state.Loaded, web.Source))
                Load(web, state);
        }

        /// <summary>
        /// The address shown and the page's text.
        /// </summary>
        public static (string Url, string Text) Content(WebView web)
        {
            return States.TryGetValue(web, out var state) ? (state.Url, state.Text) : (null, string.Empty);
        }

        static void Load(WebView web, State state)
        {
            var source = web.Source;
            state.Loaded = source;
            state.Cancel?.Cancel();
            state.Cancel = new CancellationTokenSource();
            switch (source)
            {
                case UrlWebViewSource url when !string.IsNullOrEmpty(url.Url):
                    Interlocked.Increment(ref _loading);
                    var token = state.Cancel.Token;
                    Task.Run(async () =>
                    {
                        try
                        {
                            await FollowAsync(web, state, source, url.Url, token).ConfigureAwait(false);
                        }
                        finally
                        {
                            Interlocked.Decrement(ref _loading);
                        }
                    });
                    break;
                case HtmlWebViewSource html:
                    state.Url = html.BaseUrl;
                    state.Text = PageText.FromHtml(html.Html);
                    break;
                default:
                    state.Url = null;
                    state.Text = string.Empty;
                    break;
            }
        }

        static async Task FollowAsync(WebView web, State state, WebViewSource source, string url, CancellationToken token)
        {
            var ui = HostPlatform.Ui;
            var controller = (IWebViewController)web;
            for (var hops = 0; hops <= HeadlessBrowser.MaxHops && !token.IsCancellationRequested; hops++)
            {
                var address = url;
                var cancelled = await ui.InvokeAsync(() =>
                {
                    var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, address);
                    controller.SendNavigating(args);
                    return args.Cancel;
                }).ConfigureAwait(false);
                if (cancelled || token.IsCancellationRequested)
                    return;

                string text = null;
                var result = WebNavigationResult.Success;
                try
                {
                    var uri = new Uri(address);
                    if (uri.IsFile)
                    {
                        text = PageText.FromHtml(File.ReadAllText(uri.LocalPath));
                    }
                    else
                    {
                        var hop = await HeadlessBrowser.FetchAsync(address, token).ConfigureAwait(false);
                        if (hop.RedirectTo != null)
                            url = hop.RedirectTo;
                        else
                            text = PageText.FromHtml(hop.Body);
                    }
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    return;
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is IOException || ex is UriFormatException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
                {
                    // The Android WebView shows its own error page at this point; this stub keeps
                    // only this one line with the exception's message as the page's text.
                    text = "web page not available: " + ex.Message;
                    result = WebNavigationResult.Failure;
                }

                await ui.InvokeAsync(() =>
                {
                    if (token.IsCancellationRequested)
                        return false;
                    state.Url = address;
                    if (text != null)
                        state.Text = text;
                    controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, source, address, result));
                    return true;
                }).ConfigureAwait(false);
                if (text != null)
                    return;
            }
        }
    }
}
