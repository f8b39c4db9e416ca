/*
 * Lists the employment types numbered 1 to 9, so the default value 0 is not among them. Interim
 * types use 6 to 8.
 */
namespace MELRIREL.ENUMS
{
    public enum eTypeEmploi
    {
        Passager = 1,
        ChauffeurVL = 2,
        ChauffeurPL = 3,
        AtelierBureau = 4,
        DirectementChantier = 5,
        InterimSansConduite = 6,
        InterimConduite = 7,
        InterimDirectementChantier = 8,
        ChauffeurPL_Engin = 9,
    }
}
