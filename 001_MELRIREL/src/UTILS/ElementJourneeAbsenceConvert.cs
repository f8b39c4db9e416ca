/*
 * Builds the label for an absence day fetched by id: the whole day when both morning and afternoon
 * are set, otherwise the half that is set.
 */
using MELRIREL.TABLES;
using System;
using Xamarin.Forms;

namespace MELRIREL.UTILS
{
    public class ElementJourneeAbsenceConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int id = (int)value;
            JourneeAbsenceDB journee = Globals.serviceDao.GetJourneesAbsenceById(id);
            // This text stays when neither half is set.
            string libelle = "erreur...";

            if (journee.Matin && journee.ApresMidi)
            {
                libelle = "Complète";
            }
            else
            {
                if (journee.Matin) libelle = "Matin";
                // Only reached when the two halves are not both set, so at most one of these two
                // assignments applies.
                if (journee.ApresMidi) libelle = "Apres-midi";
            }
            return libelle;
        }

        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
