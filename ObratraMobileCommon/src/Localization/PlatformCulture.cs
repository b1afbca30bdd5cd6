using System.Globalization;

namespace Obratra.Mobile.Common.Localization
{
    /// <summary>
    /// The culture the app shows its texts in.
    /// </summary>
    public static class PlatformCulture
    {
        /// <summary>
        /// The current UI culture (the device language unless the app sets another).
        /// </summary>
        public static CultureInfo CurrentCultureInfo => CultureInfo.CurrentUICulture;
    }
}
