using System;
using System.Globalization;
using Xamarin.Forms;

namespace GallaNix.Infrastructure.Converters
{
    /// <summary>
    /// Inverts a bool both ways, so a TwoWay IsChecked writes the inverted value back.
    /// </summary>
    public sealed class BoolInvertedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolValue && boolValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolValue && boolValue);
        }
    }
}
