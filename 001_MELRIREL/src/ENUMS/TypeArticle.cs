/*
 * Lists the four article kinds, numbered 0 to 3 in declaration order.
 */
namespace MELRIREL.ENUMS
{
    public enum TypeArticle
    {
        Engin,
        Materiel,
        Vehicule,
        Divers
    }
}
