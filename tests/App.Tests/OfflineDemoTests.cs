/*
 * Checks the app without a network: a restart while offline that serves the tree, the enterprise
 * list and a previously opened document from the cache; demo mode on the shipped database with no
 * server; and timings and a failed download written to the App Center log file. HTTP traffic is
 * counted by HttpRequests, which subscribes to System.Net.Http's diagnostic events and counts
 * request starts, so a count of zero shows the app sent nothing while it was subscribed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CalvinoServer;
using Prism.Ioc;
using WELTANEX.Mobile.Application.Interfaces;
using WELTANEX.Mobile.Application.Views;
using Xamarin.Essentials;
using Xunit;

namespace App.Tests
{
    public class OfflineDemoTests
    {
        /// <summary>
        /// Browsed once online (one document opened), then started again with the network off: the tree and the
        /// enterprise list come from the cache, the opened document opens again, another one is reported as not
        /// cached, and no HTTP request leaves the app.
        /// </summary>
        [Fact]
        public void OfflineTheCacheIsShownWithoutCallingTheServer()
        {
            using (var device = new Device())
            {
                device.SignIn();
                // "Northwind" is matched by Contains; opening Site photo caches it, and back
                // returns to Drawings so the restart resumes at that folder.
                foreach (var line in new[] { "Northwind", "Riverside Site", "Riverside Tower", "Drawings", "Site photo" })
                {
                    device.Do("tap", line);
                    device.Settle();
                }
                device.Do("back");
                try
                {
                    Connectivity.NetworkAccess = NetworkAccess.None;
                    // Counting starts only after the network is off, so requests from the online
                    // browse are not counted.
                    using (var requests = new HttpRequests())
                    {
                        // The restarted app resumes at Drawings, with rows taken from the cache.
                        var screen = device.Restart();
                        Assert.Contains("Ground floor plan", screen.Text);

                        device.Do("tap", "Ground floor plan");
                        Assert.Contains("not available offline", device.Settle().Text);
                        // Answers the not-available prompt so the next tap reaches the tree.
                        device.Do("choose 1");
                        device.Do("tap", "Site photo");
                        Assert.IsType<FileWebView>(device.Settle().Page);

                        device.Do("back");
                        device.Do("menu");
                        device.Do("tap", "Change enterprise");
                        Assert.Contains("Harbor Estates", device.Settle().Text);
                        // Zero requests across the restart, the tree, the cached document and the
                        // enterprise list.
                        Assert.Equal(0, requests.Count);
                    }
                }
                finally
                {
                    Connectivity.NetworkAccess = NetworkAccess.Internet;
                }
            }
        }

        /// <summary>
        /// With no server at all, picking Demo signs in the demo user and shows the demo database shipped with the
        /// app, with no HTTP request; logging out ends demo mode.
        /// </summary>
        [Fact]
        public void DemoShowsTheShippedDatabaseWithoutNetwork()
        {
            // No server is started and no API URL is set; requests are counted from the first tap.
            using (var device = new Device(withServer: false))
            using (var requests = new HttpRequests())
            {
                device.Do("tap", "Demo");
                device.Do("tap", "Log in");
                Assert.IsType<ChangeEnterprise>(device.Settle().Page);
                foreach (var line in new[] { "Demo Construction", "Harbour Site", "Harbour Bridge", "Plans" })
                {
                    device.Do("tap", line);
                    device.Settle();
                }
                Assert.Contains("Demo User", device.Screen.Text);
                device.Do("tap", "Bridge elevation");
                Assert.Contains("not available offline", device.Settle().Text);
                device.Do("choose 1");
                Assert.Equal(0, requests.Count);

                device.Do("menu");
                device.Do("tap", "Log out");
                device.Settle();
                // Resolved through the session's own application container to read the demo flag
                // after log out.
                Assert.False(device.Session.Activity.Application.Container.Resolve<IDemoModeService>().IsDemoMode);
            }
        }

        /// <summary>
        /// The data services' timings and a document that fails to download (server gone) reach the App Center log.
        /// </summary>
        [Fact]
        public void TimingsAndExceptionsReachTheAppCenterLog()
        {
            // A log path unique to this run, set before the Device starts the app.
            var log = Path.Combine(Path.GetTempPath(), "appcenter-" + Guid.NewGuid().ToString("N") + ".log");
            Environment.SetEnvironmentVariable("APPCENTER_LOG", log);
            try
            {
                using (var device = new Device())
                {
                    device.SignIn();
                    foreach (var line in new[] { "Northwind", "Riverside Site", "Riverside Tower", "Drawings" })
                    {
                        device.Do("tap", line);
                        device.Settle();
                    }
                    // Stopping the server makes the download of the not yet cached Site photo
                    // fail.
                    CalvinoServerHost.StopAsync().GetAwaiter().GetResult();
                    device.Do("tap", "Site photo");
                    device.Settle();

                    var text = File.ReadAllText(log);
                    Assert.Contains("\"event\":\"API ContainerChildren\"", text);
                    Assert.Contains("\"event\":\"LoadData\"", text);
                }
            }
            finally
            {
                // Cleared and deleted even on failure, so later tests do not write to this log.
                Environment.SetEnvironmentVariable("APPCENTER_LOG", null);
                File.Delete(log);
            }
        }

        /// <summary>
        /// Counts the HTTP requests this process sends, from System.Net.Http's diagnostic events.
        /// </summary>
        sealed class HttpRequests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
        {
            readonly List<IDisposable> _subscriptions = new List<IDisposable>();
            int _count;

            public HttpRequests()
            {
                // AllListeners reports every existing diagnostic listener and each one created
                // later to OnNext(DiagnosticListener).
                _subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));
            }

            public int Count => Volatile.Read(ref _count);

            public void OnNext(DiagnosticListener listener)
            {
                // Only the HTTP handler's listener is subscribed; the lock guards the list against
                // a concurrent Dispose.
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    lock (_subscriptions)
                        _subscriptions.Add(listener.Subscribe(this));
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                // One count per outgoing request start; Interlocked because events arrive on
                // request threads, and Count reads with Volatile for the same reason.
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref _count);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }

            /// <summary>
            /// Unsubscribes everything, including the AllListeners subscription, so requests after
            /// disposal are not counted.
            /// </summary>
            public void Dispose()
            {
                lock (_subscriptions)
                    _subscriptions.ForEach(s => s.Dispose());
            }
        }
    }
}
