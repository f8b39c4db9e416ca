/*
 * Single excluded date, posted by EnvoyerJourneesAExclure.
 */
using System;

namespace MELRIREL.ENTITE
{
    public class JoursExclu
    {
        public DateTime Jours { get; set; }
    }
}
