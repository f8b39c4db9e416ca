/*
 * Plain id and label pair with no behaviour.
 */
namespace MELRIREL.ENTITE
{
    public class Choix
    {
        public int Id { get; set; }
        public string Libelle { get; set; }
    }
}
