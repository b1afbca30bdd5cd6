/*
 * Drives the static Telemetry API after CrossTelemetry is initialized. It checks that each call
 * writes one JSON line, in call order, to the file named by APPCENTER_LOG. The log path is unique
 * to each run. Afterwards the variable is cleared and the file deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obratra.Mobile.Telemetry;
using Xunit;

namespace Obratra.Tests
{
    public class TelemetryTests
    {
        [Fact]
        public void TimedScopeEventAndException_ReachAppCenterLog()
        {
            var log = Path.Combine(Path.GetTempPath(), "appcenter-" + Guid.NewGuid().ToString("N") + ".log");
            // The variable is set before Initialize so the log goes to this file.
            Environment.SetEnvironmentVariable("APPCENTER_LOG", log);
            try
            {
                // As MainActivity does at start-up.
                CrossTelemetry.Current.Initialize("test-secret");

                // The using body is empty: disposing the scope is what writes the event, with a
                // Duration property.
                using (Telemetry.TrackTime("API Test", new Dictionary<string, string> { { "documentID", "42" } }))
                {
                }
                Telemetry.TrackEvent("Module", "Subject", "Action");
                try { throw new InvalidOperationException("boom"); }
                catch (Exception ex) { Telemetry.TrackException("Open", ex); }
                Telemetry.TrackMetric("Cache size", 2.5);
                var pageProperties = new Dictionary<string, string> { { "from", "Menu" } };
                Telemetry.TrackPageView("About", 3, pageProperties);
                // The same dictionary is passed twice; the assertion at the end checks that it
                // gains no keys.
                Telemetry.TrackPageView("About", 4, pageProperties);

                var lines = File.ReadAllLines(log);
                // Six calls write six lines, and each assertion below picks its line by the call's
                // position.
                Assert.Equal(6, lines.Length);
                Assert.Contains("\"event\":\"API Test\"", lines[0]);
                Assert.Contains("\"documentID\":\"42\"", lines[0]);
                Assert.Contains("\"Duration\":", lines[0]);
                Assert.Contains("\"event\":\"Module.Subject.Action\"", lines[1]);
                // No user is set, so AuthenticatedUserId is "Unknown".
                Assert.Contains("\"AuthenticatedUserId\":\"Unknown\"", lines[1]);
                Assert.Contains("\"event\":\"Open\"", lines[2]);
                Assert.Contains("\"ExceptionMessage\":\"boom\"", lines[2]);
                Assert.Contains("\"value\":\"2.5\"", lines[3]);
                Assert.Contains("\"duration\":\"4\"", lines[5]);
                Assert.Equal(new[] { "from" }, pageProperties.Keys);
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPCENTER_LOG", null);
                File.Delete(log);
            }
        }
    }
}
