using System;
using Obratra.Mobile.Common.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELTANEX.Mobile.Application.Localization
{
    /// <summary>
    /// XAML markup extension giving the AppResources text for a key, e.g.
    /// {localization:Translate LicenseTitle}. Code calls ProvideValue(null) directly, so the
    /// service provider is not used.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        /// <summary>
        /// Returns the text for the key in the platform culture; a key with no text is returned as
        /// it is.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;

            return AppResources.ResourceManager.GetString(Text, PlatformCulture.CurrentCultureInfo) ?? Text;
        }
    }
}
