namespace Obratra.Mobile.Telemetry
{
  /// <summary>
  /// http://blogs.msdn.com/b/psmsdn/archive/2013/04/12/deriving-good-telemetry-from-your-game-app.aspx
  /// </summary>
  public class TelemetryPropertyKeys
  {
    /// <summary>
    /// The exception.
    /// </summary>
		public const string Exception = "Exception";

    /// <summary>
    /// The exception message.
    /// </summary>
		public const string ExceptionMessage = "ExceptionMessage";

    /// <summary>
    /// The exception stack trace.
    /// </summary>
		public const string ExceptionStackTrace = "ExceptionStackTrace";
  }
}
