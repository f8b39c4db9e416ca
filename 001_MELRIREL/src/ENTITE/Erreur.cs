namespace MELRIREL.ENTITE
{
    /// <summary>
    /// Error code and message pair.
    /// </summary>
    public class Erreur
    {
        public int errorCode { get; set; }
        public string errorMessage { get; set; }

        /// <summary>
        /// Constructeur en fonction du code et du message d"erreur
        /// </summary>
        public Erreur(int Code, string Message)
        {
            this.errorCode = Code;
            this.errorMessage = Message;
        }
    }
}
