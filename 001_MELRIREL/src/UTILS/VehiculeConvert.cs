/*
 * Converts a dossier Id into the 40-character label built by Globals.FormaterDossierDb, for
 * one-way display binding.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;
using MELRIREL.TABLES;
using MELRIREL.ENTITE;

namespace MELRIREL.UTILS
{
    public class VehiculeConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An Id of 0 or less skips the lookup, and a missing dossier or an exception from the
            // DAO also gives an empty string. The int cast itself is outside the try.
            int Val = (int)value;
            if (Val > 0)
            {
                DossierDB dossierDB;
                string _libelle = string.Empty;
                try
                {
                    dossierDB = Globals.serviceDao.GetDossierById(Val);
                    if(dossierDB!=null)
                    {
                        dossierDB = Globals.FormaterDossierDb(dossierDB);
                        _libelle = dossierDB.LibelleFormate;
                    }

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
