/*
 * Colours an absence day by looking up its record from the bound id: days still ahead of the
 * current moment stay white, and the others turn red.
 */
using MELRIREL.TABLES;
using System;
using Xamarin.Forms;

namespace MELRIREL.UTILS
{
    public class ElementJourneeAbsenceBackgroundColorConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int id = (int)value;
            JourneeAbsenceDB journee = Globals.serviceDao.GetJourneesAbsenceById(id);
            // The comparison uses the full current time, so a day stored at midnight today already
            // shows red.
            if (journee.Date > DateTime.Now)
                return Color.White;
            else
                return Color.Red;
        }

        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
