using System.Collections.Generic;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Obratra.Mobile.Telemetry
{
	/// <summary>
	/// Telemetry implementation.
	/// </summary>
	public class TelemetryImplementation : TelemetryImplementationBase
	{
		/// <summary>
		/// Initialize the specified key and options.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="options">Options.</param>
		public override void Initialize(string key, TelemetryInitializationOptions options = null)
		{
			// A null key is passed as an empty string; Crashes and Analytics are started together.
			AppCenter.Start(key ?? "", typeof(Crashes), typeof(Analytics));
		}
		/// <summary>
		/// Tracks the event.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="properties">Properties.</param>
		public override void TrackEvent(string eventName, Dictionary<string, string> properties)
		{
			ValidateInput(eventName, properties);
			// Shared values are merged into the caller's dictionary before the debug write, so the
			// debug output matches what is sent.
			AddIdentifierAndAdditionalProperties(properties);
			WriteDebugOutput(eventName, properties);
			Analytics.TrackEvent(eventName, properties);
		}
		/// <summary>
		/// Tracks the exception.
		/// </summary>
		/// <param name="action">Action.</param>
		/// <param name="exception">Exception.</param>
		/// <param name="properties">Properties.</param>
		public override void TrackException(string action, System.Exception exception, Dictionary<string, string> properties)
		{
			var logs = BuildExceptionLog(exception);
			// The exception goes out as an analytics event named by the action, carrying only its
			// message and stack trace.
			Analytics.TrackEvent(action, logs);
		}
	}
}
