namespace Obratra.Mobile.Telemetry
{
  /// <summary>
  /// You can use the LogLevel to specify the verboseness of your logging.
  /// </summary>
  /// <example>
  /// var options = new TelemetryInitializationOptions{ LogLevel = LogLevel.Info, AutoSend = true};
  /// </example>
  public enum LogLevel
  {
    /// <summary>
    /// Numeric values follow declaration order, None = 0 through Verbose = 6.
    /// </summary>
    None,
    Error,
    Warn,
    Debug,
    Assert,
    Info,
    Verbose
  }
}
