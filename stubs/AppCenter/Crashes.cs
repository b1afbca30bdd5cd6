// Stand-in for Microsoft.AppCenter.Crashes (App Center SDK): only the type, which the telemetry code passes to AppCenter.Start.
namespace Microsoft.AppCenter.Crashes
{
    /// <summary>
    /// The crash reporting service; starting it only marks it as started.
    /// </summary>
    public class Crashes
    {
    }
}
