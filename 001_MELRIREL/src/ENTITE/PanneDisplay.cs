/*
 * Flat fault record carrying a database id, Dcod, Dtyp, description, label, date and a Synchronise
 * flag.
 */
using System;

namespace MELRIREL.ENTITE
{
    public class PanneDisplay 
    {
        public int idDB { get; set; }

        public string Dcod { get; set; }

        public string Dtyp { get; set; }

        public string Description { get; set; }

        public string LibellePanne { get; set; }

        public DateTime DatePanne { get; set; }

        public bool Synchronise { get; set; }

    }
}
