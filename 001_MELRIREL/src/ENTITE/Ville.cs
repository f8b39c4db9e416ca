/*
 * City with id, label, Zone, CP, LibelleCP and Localisation strings, listed in ConfigurationApp.
 */
namespace MELRIREL.ENTITE
{
    public class Ville
    {
        public int id { get; set; }

        public string Libelle { get; set; }

        public string Zone { get; set; }

        public string CP { get; set; }

        public string LibelleCP { get; set; }

        public string Localisation { get; set; }
    }
}
