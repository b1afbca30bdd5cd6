using System;
using System.IO;
using System.Linq;
using DeviceHost;
using WELTANEX.Mobile.Application.Views;
using Xunit;

namespace App.Tests
{
    public class StartTests
    {
        /// <summary>
        /// A first start (no environment kept) in the device stand-in, as MainActivity starts the app: the welcome
        /// screen lists the environments of the shipped settings file without the QA ones, plus Demo, and the menu
        /// opens.
        /// </summary>
        [Fact]
        public void FirstStartShowsTheWelcomeScreenWithTheShippedEnvironments()
        {
            var dataDirectory = Path.Combine(Path.GetTempPath(), "weltanex-start-" + Guid.NewGuid().ToString("N"));
            var previousDataDirectory = Environment.GetEnvironmentVariable("WELTANEX_DATA_DIR");
            Environment.SetEnvironmentVariable("WELTANEX_DATA_DIR", dataDirectory);
            try
            {
                var device = new DeviceSession();
                Exception crash = null;
                device.Crashed += (sender, ex) => crash = ex;
                device.Start();
                var screen = device.Show(false);

                Assert.Null(crash);
                Assert.IsType<WelcomeView>(screen.Page);
                var rows = screen.Items.Select(i => i.Text).Where(t => t.StartsWith("row: ")).ToList();
                Assert.Equal(new[] { "row: Europe", "row: Demo" }, rows);
                Assert.Contains("Log out", device.Execute("menu").Text);
            }
            finally
            {
                Environment.SetEnvironmentVariable("WELTANEX_DATA_DIR", previousDataDirectory);
                Directory.Delete(dataDirectory, true);
            }
        }
    }
}
