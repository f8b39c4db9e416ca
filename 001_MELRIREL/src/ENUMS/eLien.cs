/*
 * Numbers the link kinds from 1 to 4, so no link has the value 0.
 */
namespace MELRIREL.ENUMS
{
    public enum eLien
    {
        Charte = 1,
        LivretAccueil = 2,
        Reglement = 3,
        Quizz = 4
    }
}
