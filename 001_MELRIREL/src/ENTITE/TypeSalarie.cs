/*
 * Ctyp code with its label; InfoPortable also carries a Ctyp.
 */
namespace MELRIREL.ENTITE
{
    public class TypeSalarie
    {
        public string Ctyp { get; set; }
        public string Libelle { get; set; }
    }
}
