/*
 * Lists the day kinds shown in the agenda, with values 0 to 2.
 */
namespace MELRIREL.ENUMS
{
    public enum eTypeJourneeAngenda
    {
        Travaille,
        EntrepriseFerme,
        Ferie
    }
}
