/*
 * Shows a bound DateTime as a long written date: day name, day number, month name and four-digit
 * year.
 */
using System;
using Xamarin.Forms;

namespace MELRIREL.UTILS
{
    public class DateFormatLiteralConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The names come from the current thread culture, not from the culture argument.
            return ((DateTime)value).ToString("dddd d MMMM yyyy");
        }

        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
