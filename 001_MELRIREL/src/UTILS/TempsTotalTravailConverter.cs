/*
 * Computes a day row's worked time for display by reading the row by Id through Globals.serviceDao
 * and summing its morning and afternoon spans. Convert picks one of two public calculations by
 * comparing TypeEmploi with the Globals.TypeEmploiEnum values.
 */
using MELRIREL.TABLES;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace MELRIREL.UTILS
{
    /// <summary>
    /// Total worked time for a day row, looked up by Id; the interim job types use the calculation
    /// without extra time. An Id of 0 or less gives zero.
    /// </summary>
    public class TempsTotalTravailConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast, the DAO lookup and the TypeEmploi read are outside any try, so their
            // exceptions reach the binding. A TypeEmploi that matches none of the three values
            // uses the calculation with extra time.
            int Val = (int)value;
            if (Val > 0)
            {
                JourneeTravailDB journeeTravailDB= Globals.serviceDao.GetJourneeTravailDB(Val);
                if (journeeTravailDB.TypeEmploi == (int)Globals.TypeEmploiEnum.CONDUITE || journeeTravailDB.TypeEmploi == (int)Globals.TypeEmploiEnum.SERVICE || journeeTravailDB.TypeEmploi == (int)Globals.TypeEmploiEnum.RENFORT)
                {
                    return CalculerTempsTotalTravailInterim(journeeTravailDB);
                }
                else
                {
                    return CalculerTempsTotalTravail(journeeTravailDB);
                }
            }
            else
                return new TimeSpan(0,0,0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public TimeSpan CalculerTempsTotalTravail(JourneeTravailDB _journeeTravail)
        {
            TimeSpan TempsAdditionnelMatin;
            TimeSpan TempsAdditionnelSoir;
            TimeSpan dureEMatin;
            TimeSpan dureEApremidi;
            TimeSpan journeeTravaille = new TimeSpan(0, 0, 0);
            try
            {
                // Extra times are whole minutes: TimeSpan(0, m, 0) sets 0 hours, m minutes and 0
                // seconds, so 90 gives 1:30.
                TempsAdditionnelMatin = new TimeSpan(0, _journeeTravail.TempsAdditionnelMatin, 0);
                TempsAdditionnelSoir = new TimeSpan(0, _journeeTravail.TempsAdditionnelSoir, 0);

                // Morning extra time counts only when the morning was worked, and evening extra
                // time only when the afternoon was worked. Example: 08:00–12:00 plus 15 and
                // 13:30–17:00 plus 30 give a total of 8:15. If a step throws, the sum reached so
                // far is returned.
                if (_journeeTravail.EstTravailMatin)
                {
                    journeeTravaille = TempsAdditionnelMatin;
                    dureEMatin = _journeeTravail.FinMatin - _journeeTravail.DebutMatin;
                    journeeTravaille = journeeTravaille + dureEMatin;
                }

                if (_journeeTravail.EstTravailMidi)
                {
                    dureEApremidi = _journeeTravail.FinAprem - _journeeTravail.DebutAprem;
                    journeeTravaille = journeeTravaille + dureEApremidi;
                    journeeTravaille = journeeTravaille + TempsAdditionnelSoir;
                }
            }
            catch(Exception er)
            {

            }
            return journeeTravaille;
        }

        /// <summary>
        /// Same spans without extra time: 08:00–12:00 and 13:00–16:00 give 7:00, and an end before
        /// its start gives a negative span.
        /// </summary>
        public TimeSpan CalculerTempsTotalTravailInterim(JourneeTravailDB _journeeTravail)
        {
            TimeSpan dureEMatin;
            TimeSpan dureEApremidi;
            TimeSpan journeeTravaille = new TimeSpan(0, 0, 0);
            try
            {
                if (_journeeTravail.EstTravailMatin)
                {
                    dureEMatin = _journeeTravail.FinMatin - _journeeTravail.DebutMatin;
                    journeeTravaille = dureEMatin;
                }

                if (_journeeTravail.EstTravailMidi)
                {
                    dureEApremidi = _journeeTravail.FinAprem - _journeeTravail.DebutAprem;
                    journeeTravaille = journeeTravaille + dureEApremidi;
                }

            }
            catch (Exception er)
            {
            }
            return journeeTravaille;
        }
    }
}
