/*
 * Wraps one device id with its list of Journee days.
 */
using System.Collections.Generic;

namespace MELRIREL.ENTITE
{
    public class SynchroJourneeTravail
    {
        public string idPortable { get; set; }
        public List<Journee> journeeTravails { get; set; }
    }
}
