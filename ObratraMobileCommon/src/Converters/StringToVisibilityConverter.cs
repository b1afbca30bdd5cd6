using System;
using System.Globalization;
using Xamarin.Forms;

namespace Obratra.Mobile.Common.Converters
{
    /// <summary>
    /// Makes an element visible only when the bound string has text.
    /// </summary>
    public class StringToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// True for a non-empty string; false for null, an empty string or a value that is not a string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
