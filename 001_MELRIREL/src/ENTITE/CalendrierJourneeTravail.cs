/*
 * One calendar entry: a date, a time, a validity flag and a day kind, delivered as a list in
 * ConfigurationApp.
 */
using MELRIREL.ENUMS;
using System;

namespace MELRIREL.ENTITE
{
    public class CalendrierJourneeTravail
    {
        public DateTime Date { get; set; }
        public TimeSpan Heure { get; set; }
        public bool Valide { get; set; }
        public eTypeJourneeAngenda typeJourneeAngenda { get; set; }

    }
}
