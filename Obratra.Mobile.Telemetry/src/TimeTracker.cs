using System;
using System.Collections.Generic;

namespace Obratra.Mobile.Telemetry
{
  /// <summary>
  /// Time tracker.
  /// </summary>
  public class TimeTracker :IDisposable
  {
    private readonly ITelemetry _telemetry;

		/// <summary>
		/// Gets the properties.
		/// </summary>
		/// <value>The properties.</value>
		public Dictionary<string, string> Properties { get; set;} = new Dictionary<string, string>();

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Obratra.Mobile.Telemetry.TimeTracker"/> class.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="current">Current.</param>
    public TimeTracker(string eventName, ITelemetry current)
    {
      EventName = eventName;
      _telemetry = current;
      // Timing begins in the constructor, not at the start of a using block.
      Initialize();
    }

		/// <summary>
		/// Gets the name of the event.
		/// </summary>
		/// <value>The name of the event.</value>
    public string EventName { get; }
		/// <summary>
		/// Gets the start time.
		/// </summary>
		/// <value>The start time.</value>
    private DateTime StartTime { get; set; }
		/// <summary>
		/// Gets the end time.
		/// </summary>
		/// <value>The end time.</value>
    private DateTime EndTime { get; set; }

		/// <summary>
		/// Dispose this instance.
		/// </summary>
    public void Dispose()
    {
      // Dispose must run only once. A second call adds "Duration" again, and Dictionary.Add
      // throws.
      Capture();
    }

		/// <summary>
		/// Initialize this instance.
		/// </summary>
    private void Initialize()
    {
      StartTime = System.DateTime.Now;
    }

		/// <summary>
		/// Capture this instance.
		/// </summary>
    private void Capture()
    {
      EndTime = System.DateTime.Now;
			// Duration is in ticks of 100 ns, so 1.5 seconds is stored as "15000000". A caller
			// dictionary that already has "Duration" makes Add throw.
			Properties.Add(TelemetryConstants.DurationKey, (EndTime - StartTime).Ticks.ToString());
      // Through the base TrackMetric, a null or empty EventName throws here, at dispose rather
      // than at construction.
      _telemetry.TrackMetric(EventName, Properties); 
    }

  }
}
