using System;
using System.Collections.Generic;

namespace Obratra.Mobile.Telemetry
{
	/// <summary>
	/// Telemetry.
	/// </summary>
	public static class Telemetry
	{
		/// <summary>
		/// Sets the debug.
		/// </summary>
		/// <param name="writeAction">Write action.</param>
		public static void SetDebug(Action<string> writeAction)
		{
			CrossTelemetry.Current.SetDebug(writeAction);
		}

		/// <summary>
		/// Sets the telemetry identifier.
		/// </summary>
		/// <param name="identifier">Identifier.</param>
		public static void SetIdentifier(string identifier)
		{
			CrossTelemetry.Current.Identifier = identifier;
		}
		/// <summary>
		/// Add and save additional properties when
		///  you're going to all events
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public static void AddAdditionalProperty(string key, string value)
		{
			var tracker = CrossTelemetry.Current;

			// The interface lets callers assign null to AdditionalProperties, so it is recreated
			// before use.
			if (tracker.AdditionalProperties == null)
				tracker.AdditionalProperties = new Dictionary<string, string>();

			// The same key overwrites the earlier value, so the last call wins.
			if (tracker.AdditionalProperties.ContainsKey(key))
			{
				tracker.AdditionalProperties[key] = value;
			}
			else
			{
				tracker.AdditionalProperties.Add(key, value);
			}
		}

		/// <summary>
		/// Track log event
		/// </summary>
		/// <param name="logMessage">Log message.</param>
		public static void TrackLog(string logMessage)
		{
			var tracker = CrossTelemetry.Current;
			// Every log line is sent under the fixed event name "LogMessage" with the text in
			// "Message".
			tracker.TrackEvent("LogMessage", new Dictionary<string, string>() { { "Message", logMessage } });
		}
		/// <summary>
		/// Track event.
		/// </summary>
		/// <param name="module">Module.</param>
		/// <param name="subject">Subject.</param>
		/// <param name="action">Action.</param>
		public static void TrackEvent(string module, string subject, string action)
		{
			TrackEvent(module, subject, action, new Dictionary<string, string>());
		}
		/// <summary>
		/// Track event.
		/// </summary>
		/// <param name="module">Module.</param>
		/// <param name="subject">Subject.</param>
		/// <param name="action">Action.</param>
		/// <param name="properties">Properties.</param>
		public static void TrackEvent(string module, string subject, string action, Dictionary<string, string> properties)
		{
			// Null properties throw here; the shorter overload passes an empty dictionary instead.
			if (properties == null)
			{
				throw new ArgumentNullException(nameof(properties));
			}
			// For example, ("Login", "Button", "Tap") becomes the event "Login.Button.Tap".
			CrossTelemetry.Current.TrackEvent(BuildEventName(module, subject, action), properties);
		}
    /// <summary>
    /// Track the ScreenName where a switch is made or the user is in a concern
    /// </summary>
    /// <param name="module">Module.</param>
    /// <param name="subject">Subject.</param>
    /// <param name="action">Action.</param>
    public static void TrackTrace(string module, string subject, string action)
    {
      TrackTrace(module, subject, action, new Dictionary<string, string>());
    }
    /// <summary>
    /// Track the ScreenName where a switch is made or the user is in a concern
    /// </summary>
    /// <param name="module">Module.</param>
    /// <param name="subject">Subject.</param>
    /// <param name="action">Action.</param>
    public static void TrackTrace(string module, string subject, string action, Dictionary<string, string> properties)
    {
			// Sent through TrackEvent, not TrackTrace, so traces and events share one event stream
			// under the same dotted name.
			CrossTelemetry.Current.TrackEvent(BuildEventName(module, subject, action), properties);
    }

		/// <summary>
		/// Track exceptional events
		/// </summary>
		/// <param name="action">Action.</param>
		/// <param name="exception">Exception.</param>
		public static void TrackException(string action, Exception exception)
		{
			CrossTelemetry.Current.TrackException(action, exception, new Dictionary<string, string>());
		}
		/// <summary>
		/// Track exceptional events.
		/// </summary>
		/// <param name="action">Action.</param>
		/// <param name="exception">Exception.</param>
		/// <param name="properties">Properties.</param>
		public static void TrackException(string action, Exception exception, Dictionary<string, string> properties)
		{
			CrossTelemetry.Current.TrackException(action, exception, properties);
		}
		/// <summary>
		/// Track event count and average value.
		/// </summary>
		/// <param name="metricName">Metric name.</param>
		/// <param name="value">Value.</param>
		public static void TrackMetric(string metricName, double value)
		{
			TrackMetric(metricName, new Dictionary<string, string> { { "value", value.ToString(System.Globalization.CultureInfo.InvariantCulture) } });
		}
		/// <summary>
		/// Track the event count.
		/// </summary>
		/// <param name="metricName">Metric name.</param>
		/// <param name="properties">Properties.</param>
		public static void TrackMetric(string metricName, Dictionary<string, string> properties)
		{
			CrossTelemetry.Current.TrackMetric(metricName, properties);
		}
		/// <summary>
		/// Track Screen name
		/// </summary>
		/// <param name="pageName">Screen name.</param>
		public static void TrackPageView(string pageName)
		{
			// A page view without a duration is recorded with "duration" = "0".
			TrackPageView(pageName, 0, new Dictionary<string, string>());
		}
		/// <summary>
		/// Track Screen name with duration
		/// </summary>
		/// <param name="pageName">Screen name.</param>
		/// <param name="duration">Duration.</param>
		public static void TrackPageView(string pageName, int duration)
		{
			TrackPageView(pageName, duration, new Dictionary<string, string>());
		}
		/// <summary>
		/// Track the Screen name with properties
		/// </summary>
		/// <param name="pageName">Screen name.</param>
		/// <param name="properties">Properties.</param>
		public static void TrackPageView(string pageName, Dictionary<string, string> properties)
		{
			TrackPageView(pageName, 0, properties);
		}
		/// <summary>
		/// Track the Screen name with duration and properties
		/// </summary>
		/// <param name="pageName">Screen name.</param>
		/// <param name="duration">Duration.</param>
		/// <param name="properties">Properties.</param>
		public static void TrackPageView(string pageName, int duration, Dictionary<string, string> properties)
		{
			// Unlike TrackEvent, null properties are accepted here and replaced with an empty
			// dictionary.
			if (properties == null)
			{
				properties = new Dictionary<string, string>();
			}
			// A copy gets the "duration", so the caller's dictionary is left as it was and can be
			// passed again.
			properties = new Dictionary<string, string>(properties) { ["duration"] = duration.ToString() };
			CrossTelemetry.Current.TrackPageView(pageName, properties);
		}
		/// <summary>
		/// Tracks the time.
		/// </summary>
		/// <returns>The time.</returns>
		/// <param name="eventName">Event name.</param>
		/// <param name="properties">Properties.</param>
		public static TimeTracker TrackTime(string eventName, Dictionary<string, string> properties = null)
		{
			// The clock starts when the tracker is created; disposing it stops the clock and
			// reports the duration.
			var tracker = new TimeTracker(eventName, CrossTelemetry.Current);
			if (properties != null)
				tracker.Properties = properties;
			return tracker;
		}
		/// <summary>
		/// Builds the name of the event.
		/// </summary>
		/// <returns>The event name.</returns>
		/// <param name="module">Module.</param>
		/// <param name="subject">Subject.</param>
		/// <param name="action">Action.</param>
		private static string BuildEventName(string module, string subject, string action)
		{
			// Null parts become empty, so (null, "B", "C") gives ".B.C".
			return module + "." + subject + "." + action;
		}
	}
}
