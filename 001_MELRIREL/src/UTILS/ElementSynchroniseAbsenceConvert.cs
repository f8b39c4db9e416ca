/*
 * Picks the row colour for an absence fetched by id. Absences that are not synchronised show
 * wheat. Synchronised ones take a colour from their status, and any status the switch does not
 * list falls back to green.
 */
using MELRIREL.ENUMS;
using MELRIREL.TABLES;
using System;
using Xamarin.Forms;

namespace MELRIREL.UTILS
{
    public class ElementSynchroniseAbsenceConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This starting value is always overwritten on the synchronised path, and the other
            // path returns wheat directly.
            Color r = Color.Wheat;
            int id;
            id = (int)value;
            AbscenceDB absence = Globals.serviceDao.GetAbsenceDB(id);
            if (absence.EstSynchronise)
            {
                // The status is stored as an int, so each enum case is cast before comparing; for
                // example, a synchronised absence with the Refuse status shows red.
                switch (absence.Statut)
                {
                    case (int)etypeStatutAbsence.NonTraite:
                        r = Color.Yellow;
                        break;
                    case (int)etypeStatutAbsence.EncoursDeTraitement:
                        r = Color.Purple;
                        break;
                    case (int)etypeStatutAbsence.Refuse:
                        r = Color.Red;
                        break;
                    case (int)etypeStatutAbsence.Validee:
                        r = Color.GreenYellow;
                        break;
                    case (int)etypeStatutAbsence.Annulee:
                        r = Color.Orange;
                        break;
                    default:
                        r = Color.FromRgb(0, 147, 86);
                        break;

                }
                return r;
            }
            else
            {
                return Color.Wheat;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
