/*
 * A named file whose content is held as Base64 text.
 */
namespace MELRIREL.ENTITE
{
    public class Fichier
    {
        public string NomFichier { get; set; }

        public string Base64Fichier { get; set; }

    }
}
