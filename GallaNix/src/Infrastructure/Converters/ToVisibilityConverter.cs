using System;
using System.Globalization;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Converters
{
    /// <summary>
    /// True for a true bool, a non-empty string or any other non-null value; the parameter "i"
    /// inverts the result.
    /// </summary>
    public sealed class ToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isVisible = value is bool boolValue
                ? boolValue
                : value is string text
                    ? !string.IsNullOrEmpty(text)
                    : value != null;

            return parameter as string == "i" ? !isVisible : isVisible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
