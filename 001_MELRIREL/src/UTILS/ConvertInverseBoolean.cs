using System;
using System.Globalization;
using Xamarin.Forms;

namespace MELRIREL.UTILS
{
    /// <summary>
    /// Shows what the bound flag hides, and the reverse.
    /// </summary>
    public class ConvertInverseBoolean : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
