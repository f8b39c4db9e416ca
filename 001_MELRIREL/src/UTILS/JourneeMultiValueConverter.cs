/*
 * Multi-binding converter that returns true when the first two bound values are equal by
 * object.Equals, so a boxed int 3 and a boxed long 3 differ; a null first value throws.
 */
using MELRIREL.TABLES;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MELRIREL.UTILS
{
    public class JourneeMultiValueConverter: IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0].Equals(values[1]))
            {
                return true;
            }
            else
                return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
