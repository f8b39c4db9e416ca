namespace MELRIREL.UTILS
{
    /// <summary>
    /// Login mode of GET /Mobile; modes 0 to 2 are those of ENUMS.Recherche.
    /// </summary>
    public enum TypeControleur
    {
        Connexion = 3
    }
}
