/*
 * A start and end TimeSpan, each with its own comment; Journee holds four of these.
 */
using System;

namespace MELRIREL.ENTITE
{
    public class TempsTravail
    {
        public TimeSpan Debut { get; set; }
        public string commentaireDebut { get; set; }
        public TimeSpan Fin { get; set; }
        public string commentaireFin { get; set; }
    }
}
