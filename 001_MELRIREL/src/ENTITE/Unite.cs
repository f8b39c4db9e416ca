/*
 * Id and label pair; InformationChargement holds an IdUnite.
 */
namespace MELRIREL.ENTITE
{
    public class Unite
    {
        public int Id { get; set; }

        public string Libelle { get; set; }
    }
}
