using System;
using System.Collections.Generic;
using System.Text;

namespace Obratra.Mobile.Telemetry
{
	/// <summary>
	/// Telemetry implementation base.
	/// </summary>
	public abstract class TelemetryImplementationBase : ITelemetry
	{
		/// <summary>
		/// Gets or sets the additional properties.
		/// </summary>
		/// <value>The additional properties.</value>
		public Dictionary<string, string> AdditionalProperties { get; set; } = new Dictionary<string, string>();

		/// <summary>
		/// Gets or sets identifier
		/// </summary>		
		public string Identifier { get; set; }

		/// <summary>
		/// Debug writing to the debug window (or corollary system)
		/// </summary>
		protected internal bool DebugWriteMode = false;

		/// <summary>
		/// When writing to the console when in DebugWriteMode, this action specifies the console to write to
		/// </summary>
		protected internal Action<string> WriteLineAction = null;

		/// <summary>
		/// Initialize the specified options with key.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="options">Options.</param>
		public abstract void Initialize(string key, TelemetryInitializationOptions options = null);

		/// <summary>
		/// Sets the debug.
		/// </summary>
		/// <param name="debugWriteLineAction">Debug write line action.</param>
		public void SetDebug(Action<string> debugWriteLineAction)
		{
			// Passing null turns debug output off; any non-null action turns it on.
			DebugWriteMode = (debugWriteLineAction != null);
			WriteLineAction = debugWriteLineAction;
		}

		/// <summary>
		/// Tracks the page view.
		/// </summary>
		/// <returns>The page view.</returns>
		/// <param name="pageName">Page name.</param>
		/// <param name="properties">Properties.</param>
		public virtual void TrackPageView(string pageName, Dictionary<string, string> properties)
		{
			// Page views go to the same sink as events, under the page name.
			ValidateInput(pageName, properties);
			TrackEvent(pageName, properties);
		}

		/// <summary>
		/// Tracks the events.
		/// </summary>
		/// <returns>The event.</returns>
		/// <param name="eventName">Event name.</param>
		/// <param name="properties">Properties.</param>
		public abstract void TrackEvent(string eventName, Dictionary<string, string> properties);

		/// <summary>
		/// Tracks the metric.
		/// </summary>
		/// <returns>The metric.</returns>
		/// <param name="metricName">Metric name.</param>
		/// <param name="properties">Properties.</param>
		public virtual void TrackMetric(string metricName, Dictionary<string, string> properties)
		{
			ValidateInput(metricName, properties);
			TrackEvent(metricName, properties);
		}

		/// <summary>
		/// Tracks the exception.
		/// </summary>
		/// <returns>The exception.</returns>
		/// <param name="action">Action.</param>
		/// <param name="exception">Exception.</param>
		/// <param name="properties">Properties.</param>
		public abstract void TrackException(string action, Exception exception, Dictionary<string, string> properties);

		/// <summary>
		/// Track the event going through the specified subject and properties.
		/// </summary>
		/// <param name="subject">Subject.</param>
		/// <param name="properties">Properties.</param>
		public virtual void TrackTrace(string subject, Dictionary<string, string> properties)
		{
			ValidateInput(subject, properties);
			TrackEvent(subject, properties);
		}

		/// <summary>
		/// Tracks the time.
		/// </summary>
		/// <returns>The time.</returns>
		/// <param name="eventName">Event name.</param>
		/// <param name="properties">Properties.</param>
		public virtual TimeTracker TrackTime(string eventName, Dictionary<string, string> properties = null)
		{
			// The tracker reports back through this instance's TrackMetric when disposed.
			var tracker = new TimeTracker(eventName, this);
			if (properties != null)
				tracker.Properties = properties;
			return tracker;
		}

		/// <summary>
		/// Adds the identifier and additional properties.
		/// </summary>
		/// <param name="properties">Properties.</param>
		protected void AddIdentifierAndAdditionalProperties(Dictionary<string, string> properties)
		{
			if (properties == null)
				properties = new Dictionary<string, string>();
			
			// A missing identifier is sent as "Unknown" rather than being left out.
			var identifier = Identifier ?? TelemetryConstants.IdentifierUnknown;

			// The identifier is written first. An additional property with the key
			// "AuthenticatedUserId" therefore overwrites it.
			AddPropertyValue(properties, TelemetryConstants.AuthenticatedUserIdKey, identifier);

			foreach (var prop in AdditionalProperties)
			{
				AddPropertyValue(properties, prop.Key, prop.Value);
			}
		}
		/// <summary>
		/// Adds the property value.
		/// </summary>
		/// <param name="properties">Properties.</param>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		private static void AddPropertyValue(IDictionary<string, string> properties, string key, string value)
		{
			if (properties.ContainsKey(key))
			{
				// Existing keys are overwritten, so shared values replace any caller value under
				// the same key.
				properties[key] = value;
			}
			else
			{
				properties.Add(key, value);
			}
		}

		/// <summary>
		/// Writes the debug output.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="properties">Properties.</param>
		protected void WriteDebugOutput(string eventName, Dictionary<string, string> properties)
		{
			if (!DebugWriteMode)
				return;
			
			var builder = new StringBuilder();
			builder.AppendLine("Telemetry: " + eventName);
			foreach (var prop in properties)
			{
				builder.AppendLine(" > " + prop.Key + "='" + prop.Value + "'");
			}
			// SetDebug sets the mode and the action together, so the action is non-null whenever
			// DebugWriteMode is true.
			WriteLineAction(builder.ToString());
		}

		/// <summary>
		/// Validates the input.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="properties">Properties.</param>
		protected void ValidateInput(string eventName, Dictionary<string, string> properties)
		{
			// An empty name also throws ArgumentNullException, not ArgumentException.
			if (string.IsNullOrEmpty(eventName))
			{
				throw new ArgumentNullException(nameof(eventName));
			}
			if (properties == null)
			{
				throw new ArgumentNullException(nameof(properties));
			}
		}

		/// <summary>
		/// Builds the exception log.
		/// </summary>
		/// <returns>The exception log.</returns>
		/// <param name="e">Exception.</param>
		public static Dictionary<string, string> BuildExceptionLog(Exception e)
		{
			var properties = new Dictionary<string, string>();
			properties.Add(TelemetryPropertyKeys.ExceptionMessage, e.Message);
			// StackTrace is null for an exception that was never thrown; the dictionary stores
			// that null.
			properties.Add(TelemetryPropertyKeys.ExceptionStackTrace, e.StackTrace);

			return properties;
		}
	}
}
