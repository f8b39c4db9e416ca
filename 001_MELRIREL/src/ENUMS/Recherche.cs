/*
 * Lists the fields a search can use: Id, Pseudo or Telephone.
 */
namespace MELRIREL.ENUMS
{
    public enum Recherche
    {
        Id,
        Pseudo,
        Telephone
    }
}
