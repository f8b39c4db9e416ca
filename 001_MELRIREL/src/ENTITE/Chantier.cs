/*
 * Site record of city, zone and moment ids with a start and end date, and no logic.
 */
using System;

namespace MELRIREL.ENTITE
{
    public class Chantier
    {
        public int IdVille { get; set; }

        public DateTime DateDebut { get; set; }

        public DateTime DateFin { get; set; }

        public int IdZone { get; set; }

        public int IdMoment { get; set; }
    }
}
