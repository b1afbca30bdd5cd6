// Stand-in for Xamarin.Essentials Connectivity: whether the device can reach the internet.
// It reports Internet until the device stand-in sets NetworkAccess to None (offline).
namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None = 1,
        Internet = 4
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }
}
