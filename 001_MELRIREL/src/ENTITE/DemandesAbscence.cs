/*
 * Absence requests of one device, as returned by GetDemandesAbscence.
 */
using System.Collections.Generic;

namespace MELRIREL.ENTITE
{
    public class DemandesAbscence
    {
        public string IdPortable { get; set; }
        public List<Abscence> Abscences { get; set; }
    }
}
