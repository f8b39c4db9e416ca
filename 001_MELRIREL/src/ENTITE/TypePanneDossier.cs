/*
 * Id, Dtyp and label; ConfigurationApp delivers a list of these.
 */
namespace MELRIREL.ENTITE
{
    public class TypePanneDossier
    {
        public int id { get; set; }

        public string Dtyp { get; set; }

        public string Libelle { get; set; }

    }
}
