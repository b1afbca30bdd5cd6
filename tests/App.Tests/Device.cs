using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CalvinoServer;
using DeviceHost;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// Test helper: the stand-in server on a free loopback port (the environments' API address points at it through
    /// WELTANEX_API_URL), a fresh app data folder, and the app started in the device host as MainActivity starts it.
    /// Commands are the host's own (tap, hold, type, back, menu, pull, choose, network, backdoor, wait); a line is
    /// named by its text instead of its number.
    /// </summary>
    public sealed class Device : IDisposable
    {
        readonly string _dataDirectory = Path.Combine(Path.GetTempPath(), "weltanex-test-" + Guid.NewGuid().ToString("N"));

        public Uri Server { get; }

        public DeviceSession Session { get; private set; }

        public Exception Crash { get; private set; }

        public ScreenSnapshot Screen => Session.Screen;

        public Device(bool withServer = true)
        {
            Environment.SetEnvironmentVariable("WELTANEX_DATA_DIR", _dataDirectory);
            if (withServer)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                Server = CalvinoServerHost.Start(port, Path.Combine(AppContext.BaseDirectory, "data"));
                Environment.SetEnvironmentVariable("WELTANEX_API_URL", Server.ToString());
            }
            Restart();
        }

        /// <summary>
        /// Starts the app again on the same data folder, as a device does after the app was closed.
        /// </summary>
        public ScreenSnapshot Restart()
        {
            Session = new DeviceSession();
            Session.Crashed += (sender, ex) => Crash = ex;
            Session.Start();
            return Session.Show(true);
        }

        /// <summary>
        /// Runs a host command; "tap Europe" taps the first line whose text contains "Europe".
        /// </summary>
        public ScreenSnapshot Do(string command, string text = null)
        {
            if (text != null)
            {
                var item = Screen.Items.FirstOrDefault(i => i.Text.Contains(text));
                Assert.True(item != null, "no line '" + text + "' on screen:\n" + Screen.Text);
                command += " " + item.Number;
            }
            var screen = Session.Execute(command);
            Assert.True(screen != null, "'" + command + "' did nothing:\n" + Screen.Text);
            Assert.Null(Crash);
            return screen;
        }

        /// <summary>
        /// Waits until the app and its background work settle.
        /// </summary>
        public ScreenSnapshot Settle() => Do("wait");

        /// <summary>
        /// Picks the Europe environment and signs in through the web login; the app lands on the enterprise list.
        /// </summary>
        public ScreenSnapshot SignIn()
        {
            Do("tap", "Europe");
            Do("tap", "Log in");
            return Settle();
        }

        public void Dispose()
        {
            if (Server != null)
                CalvinoServerHost.StopAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("WELTANEX_API_URL", null);
            Environment.SetEnvironmentVariable("WELTANEX_DATA_DIR", null);
            try
            {
                Directory.Delete(_dataDirectory, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
