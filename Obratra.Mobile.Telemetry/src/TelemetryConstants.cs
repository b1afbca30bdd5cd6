namespace Obratra.Mobile.Telemetry
{
  /// <summary>
  /// Telemetry constants.
  /// </summary>
  public static class TelemetryConstants
  {
		/// <summary>
		/// The duration key.
		/// </summary>
		public const string DurationKey = "Duration";
		/// <summary>
		/// The time tracker event.
		/// </summary>
    public const string TimeTrackerEvent = "TimeTracker";
		/// <summary>
		/// The event name app on initialized event.
		/// </summary>
    public const string AppOnInitializedEvent = "App.OnInitialized";
		/// <summary>
		/// The idiom key.
		/// </summary>
		public const string IdiomKey = "IdiomKey";
		/// <summary>
		/// The os key.
		/// </summary>
		public const string OsKey = "OS";
		/// <summary>
		/// The authenticated user identifier key.
		/// </summary>
		public const string AuthenticatedUserIdKey = "AuthenticatedUserId";
		/// <summary>
		/// The identifier used when none is set.
		/// </summary>
		public const string IdentifierUnknown = "Unknown";
  }
}
