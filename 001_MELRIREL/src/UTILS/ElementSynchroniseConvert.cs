/*
 * Colours a work-day row from its id. Ids of zero or below are red with no lookup; otherwise the
 * stored record chooses between yellow, green and wheat.
 */
using MELRIREL.TABLES;
using System;
using Xamarin.Forms;

namespace MELRIREL.UTILS
{
    public class ElementSynchroniseConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int id = (int)value;

            if (id > 0)
            {
                JourneeTravailDB journee = Globals.serviceDao.GetJourneeTravailDB(id);
                // Validity is checked first, so a valid day shows yellow whether it is
                // synchronised or not.
                if (journee.EstValide)
                {
                    return Color.Yellow;
                }
                else
                {
                    // Only days that are not valid get here: synchronised ones show green, and the
                    // rest show wheat.
                    if (journee.EstSynchronise)
                        return Color.FromRgb(0, 147, 86);
                    else
                        return Color.Wheat;
                }
            }
            else
            {
                return Color.Red;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
