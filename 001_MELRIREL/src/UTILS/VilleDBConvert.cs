/*
 * Converts a city Id into its Libelle through Globals.serviceDao, for one-way display binding.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using MELRIREL.TABLES;

namespace MELRIREL.UTILS
{
    public class VilleDBConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values of 0 or less give an empty string without a lookup. A null city makes reading
            // Libelle throw, and the catch turns that into an empty string. The int cast itself is
            // outside the try.
            int Val = (int)value;
            if (Val > 0)
            {
                VilleDB villeDB;
                string _libelle = string.Empty;
                try
                {
                    villeDB = Globals.serviceDao.GetVille(Val);
                    _libelle = villeDB.Libelle;

                }
                catch (Exception er)
                {

                }



                return _libelle;
            }
            else
                return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
