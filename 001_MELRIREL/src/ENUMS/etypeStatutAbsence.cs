/*
 * Lists absence request statuses, where 0 (NonTraite) is the default value.
 */
namespace MELRIREL.ENUMS
{
    public enum etypeStatutAbsence
    {
        NonTraite = 0,
        EncoursDeTraitement = 1,
        Refuse = 2,
        Validee = 3,
        Annulee = 4

    }
}
