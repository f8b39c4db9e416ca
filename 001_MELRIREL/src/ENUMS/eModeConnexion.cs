namespace MELRIREL.ENUMS
{
    /// <summary>
    /// Perso turns on both background loops' sync and authorization checks; Public skips them.
    /// </summary>
    public enum eModeConnexion
    {
        Public = 0,
        Perso = 1,
        // The first-launch "Non": the shared tablet, started on ConnexionPage.
        Connexion = 0
    }
}
