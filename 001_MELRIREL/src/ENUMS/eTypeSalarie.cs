/*
 * Lists the two employee kinds, numbered 1 and 2, so 0 matches neither.
 */
namespace MELRIREL.ENUMS
{
    public enum eTypeSalarie
    {
        Melrirel = 1,
        Interim = 2
    }
}
