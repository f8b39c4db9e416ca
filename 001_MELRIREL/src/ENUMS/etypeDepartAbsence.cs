/*
 * Gives the two start points of an absence, numbered 1 and 2.
 */
namespace MELRIREL.ENUMS
{
    public enum etypeDepartAbsence
    {
        FindDeMatine = 1,
        FindDejournee = 2
    }
}
