namespace Obratra.Mobile.Telemetry
{
	/// <summary>
	/// Telemetry initialization options.
	/// </summary>
	public class TelemetryInitializationOptions
	{
		/// <summary>
		/// Gets or sets a value indicating whether this
		///  <see cref="T:Obratra.Mobile.Telemetry.TelemetryInitializationOptions"/> auto send.
		/// </summary>
		/// <value><c>true</c> if auto send; otherwise, <c>false</c>.</value>
		public bool AutoSend { get; set; } = true;
		/// <summary>
		/// Gets or sets the log level.
		/// </summary>
		/// <value>The log level.</value>
		public LogLevel LogLevel { get; set; } = LogLevel.Info;
		/// <summary>
		/// Gets or sets the country code.
		/// </summary>
		/// <value>The country code.</value>
		public string CountryCode { get; set; }
	}
}
