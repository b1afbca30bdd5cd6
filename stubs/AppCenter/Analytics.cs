// Stand-in for Microsoft.AppCenter.Analytics (App Center SDK): Analytics.TrackEvent, writing each event as one line to a local log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.AppCenter.Analytics
{
    /// <summary>
    /// Instead of sending events to App Center, writes each one with its properties as one JSON
    /// line to the file named by the environment variable APPCENTER_LOG, or to standard output
    /// when that is unset. Events tracked before AppCenter.Start(..., typeof(Analytics)) are
    /// dropped.
    /// </summary>
    public class Analytics
    {
        /// <summary>
        /// Names the log file that tracked events are appended to.
        /// </summary>
        public const string LogSetting = "APPCENTER_LOG";

        static readonly object Sync = new object();

        public static void TrackEvent(string name, IDictionary<string, string> properties)
        {
            if (!AppCenter.IsStarted(typeof(Analytics)))
                return;

            var line = new StringBuilder();
            line.Append("{\"time\":").Append(Quote(DateTime.UtcNow.ToString("o")));
            line.Append(",\"event\":").Append(Quote(name));
            line.Append(",\"properties\":{");
            line.Append(string.Join(",", (properties ?? new Dictionary<string, string>()).Select(p => Quote(p.Key) + ":" + (p.Value == null ? "null" : Quote(p.Value)))));
            line.Append("}}");

            var logPath = Environment.GetEnvironmentVariable(LogSetting);
            lock (Sync)
            {
                if (string.IsNullOrEmpty(logPath))
                    Console.Out.WriteLine(line.ToString());
                else
                    File.AppendAllText(logPath, line + Environment.NewLine);
            }
        }

        /// <summary>
        /// A JSON string literal; line breaks in values (stack traces) are escaped so each event
        /// stays on one line.
        /// </summary>
        static string Quote(string value)
        {
            var sb = new StringBuilder("\"");
            foreach (var c in value ?? "")
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }
    }
}
