/*
 * Converts a city Id into a region label for display: the single-letter codes O and E become full
 * words, and other codes pass through trimmed.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;
using MELRIREL.TABLES;

namespace MELRIREL.UTILS
{
    public class LocalisationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws unless the bound value is a boxed int. A city the DAO does not find
            // gives "Inconnue".
            int Val = (int)value;
            string _localisation = "Inconnue";
            // Ids of 0 or less return "Inconnue" without a DAO call, and a blank Localisation also
            // keeps that label.
            if (Val > 0)
            {
                VilleDB ville = Globals.serviceDao.GetVille(Val);
                if(!string.IsNullOrEmpty(ville?.Localisation))
                {
                    // The comparison ignores case and surrounding spaces, so " o " gives "Ouest";
                    // any other code, such as "Nord ", is returned as "Nord".
                    if (ville.Localisation.Trim().ToUpper().Equals("O"))
                    {
                        _localisation = "Ouest";
                    }
                    else if(ville.Localisation.Trim().ToUpper().Equals("E"))
                    {
                        _localisation = "Est";
                    }
                    else
                    {
                        _localisation = ville.Localisation.Trim();
                    }
                }
                
            }
            return _localisation;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
