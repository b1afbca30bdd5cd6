/*
 * XAML markup extension that looks up the Text key in an embedded string resource table for the
 * current platform culture and returns the localized string as the value. A null Text yields an
 * empty string. A key missing from the table raises ArgumentException naming the key, the table
 * and the culture.
 */
using System;
using System.Reflection;
using System.Resources;
using Obratra.Mobile.Common.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELTANEX.Mobile.Application.Automation
{
    [ContentProperty("Text")]
    public class AutomationIdExtension : IMarkupExtension
    {
        private const string ResourceId = "WELTANEX.Mobile.Application.Automation.AutomationIds";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";
            var resmgr = new ResourceManager(ResourceId, typeof(AutomationIdExtension).GetTypeInfo().Assembly);

            var translation = resmgr.GetString(Text, PlatformCulture.CurrentCultureInfo);

            if (translation == null)
            {
                throw new ArgumentException(
                    "Key '" + Text + "' was not found in resources '" + ResourceId + "' for culture '" +
                    PlatformCulture.CurrentCultureInfo.Name + "'.");
            }

            return translation;
        }
    }
}
