/*
 * Lazily builds one shared ITelemetry and hands it out through Current. The instance is the one
 * given to SetupForUnitTesting if set, otherwise a new TelemetryImplementation.
 * SetupForUnitTesting may be called before or after the first read.
 */
using System;

namespace Obratra.Mobile.Telemetry
{
  /// <summary>
  /// Cross telemetry.
  /// </summary>
  public class CrossTelemetry
  {
    private static ITelemetry _testImplementation = null;

    /// <summary>
    /// Not readonly, so SetupForUnitTesting can swap in a fresh Lazy.
    /// </summary>
    private static Lazy<ITelemetry> Implementation = GetLazyTelemetry();

    /// <summary>
    /// Gets a value that provides access to the Telemetry API
    /// </summary>
    /// <value>The current.</value>
    public static ITelemetry Current
    {
      get
      {
        var ret = Implementation.Value;
        if (ret == null)
        {
          throw NotImplementedInReferenceAssembly();
        }
        return ret;
      }
    }

    private static Lazy<ITelemetry> GetLazyTelemetry()
    {
      // With PublicationOnly, concurrent first reads may each run CreateTelemetry, but every
      // caller receives the single stored result. A thrown exception is not cached, so the next
      // read retries.
      return new Lazy<ITelemetry>(CreateTelemetry, System.Threading.LazyThreadSafetyMode.PublicationOnly);
    }

    private static ITelemetry CreateTelemetry()
    {
      // A test implementation, when set, takes precedence over the platform one.
      if (_testImplementation != null)
        return _testImplementation;
      return new TelemetryImplementation();
    }

    internal static Exception NotImplementedInReferenceAssembly()
    {
      return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
    }

    /// <summary>
    /// Setups for unit testing.
    /// </summary>
    /// <param name="implementation">Implementation.</param>
    public static void SetupForUnitTesting(ITelemetry implementation)
    {
      _testImplementation = implementation;
      // An uncreated Lazy will read _testImplementation on its own. A created one has cached its
      // value and must be replaced.
      if (Implementation.IsValueCreated)
      {
        Implementation = GetLazyTelemetry();
      }
    }
  }
}
