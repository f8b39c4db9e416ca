/*
 * Pairs an Id with an IdPanne; ConfigurationApp delivers a list of them.
 */
namespace MELRIREL.ENTITE
{
    public class ConfigurationTypePanneDossierCommentaire
    {
        public int Id { get; set; }

        public int IdPanne { get; set; }

    }
}
