using System;
using System.Collections.Generic;

namespace Obratra.Mobile.Telemetry
{
  /// <summary>
  /// I telemetry.
  /// </summary>
  public interface ITelemetry
  {
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		string Identifier { get; set; }

		/// <summary>
		/// Gets or sets the additional properties.
		/// </summary>
		/// <value>The additional properties.</value>
		Dictionary<string, string> AdditionalProperties {get;set;}

    /// <summary>
    /// Initialize the telemetry service with the specified key
    /// </summary>
    /// <param name="key"></param>
    /// <param name="options"></param>
		void Initialize(string key, TelemetryInitializationOptions options = null);

    /// <summary>
    /// Tracks the page view.
    /// </summary>
    /// <returns>The page view.</returns>
    /// <param name="pageName">Page name.</param>
    /// <param name="properties">Properties.</param>
    void TrackPageView(string pageName, Dictionary<string, string> properties);
    /// <summary>
    /// Tracks the events.
    /// </summary>
    /// <returns>The event.</returns>
    /// <param name="eventName">Event name.</param>
    /// <param name="properties">Properties.</param>
    void TrackEvent(string eventName, Dictionary<string, string> properties);
    /// <summary>
    /// Tracks the metric.
    /// </summary>
    /// <returns>The metric.</returns>
    /// <param name="metricName">Metric name.</param>
    /// <param name="properties">Properties.</param>
    void TrackMetric(string metricName, Dictionary<string, string> properties);
    /// <summary>
    /// Tracks the exception.
    /// </summary>
    /// <returns>The exception.</returns>
    /// <param name="action">Action.</param>
    /// <param name="exception">Exception.</param>
    /// <param name="properties">Properties.</param>
    void TrackException(string action, Exception exception, Dictionary<string, string> properties);
    /// <summary>
    /// Track the event going through the specified subject and properties.
    /// </summary>
    /// <param name="subject">Subject.</param>
    /// <param name="properties">Properties.</param>
    void TrackTrace(string subject, Dictionary<string, string> properties);
    /// <summary>
    /// Tracks the time.
    /// </summary>
    /// <param name="properties">Properties.</param>
    /// <returns>An IDisposable object with a Dispose() done after the work is done.</returns>
    TimeTracker TrackTime(string eventName, Dictionary<string, string> properties);
    /// <summary>
    /// Sets the debug.
    /// </summary>
    /// <param name="debugWriteLineAction">Debug write line action.</param>
    void SetDebug(Action<string> debugWriteLineAction);
  }
}
