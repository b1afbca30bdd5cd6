// Stand-in for WELTANEX.Mobile.Droid.Localization.Localize: the device language is this machine's current
// culture (PlatformCulture reads it); ILocalize has no members the shared code calls.
using Obratra.Mobile.Common.Localization;

namespace DeviceHost
{
    public class Localize : ILocalize
    {
    }
}
