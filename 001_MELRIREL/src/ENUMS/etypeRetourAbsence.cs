/*
 * Gives the two return points after an absence, numbered 1 and 2.
 */
namespace MELRIREL.ENUMS
{
    public enum etypeRetourAbsence
    {
        RepriseMatin = 1,
        RepriseMidi = 2
    }
}
