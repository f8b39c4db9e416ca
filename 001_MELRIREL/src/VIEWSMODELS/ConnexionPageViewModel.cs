/*
 * Backs the login page: it holds the typed credentials, the password-masking state and the busy
 * flags, sends the credentials to the synchronisation service, and records the returned device
 * owner locally. Connexion comes first, and its result is passed to VerifierConnexion. That method
 * stores the user through the DAO, sets the global tablet Id and rejects an unauthorised user. It
 * then loads configuration, working days and absence requests, and each load ignores its own
 * failure.
 */
using MELRIREL.ENTITE;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using System;
using System.ComponentModel;
using System.Text;

namespace MELRIREL.VIEWSMODELS
{
    public class ConnexionPageViewModel: INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        public string Login { get; set; }
        public string MotDePasse { get; set; }

        private bool _isvisible;
        private bool _isRunning;

       /// <summary>
       /// Image for the password-visibility toggle, starting as eyeslash.png while the password is
       /// masked.
       /// </summary>
       public string _ImageMotDePasse;
        public string ImageMotDePasse
        {
            get { return _ImageMotDePasse; }
            set
            {
                _ImageMotDePasse = value; OnPropertychanged("ImageMotDePasse");
            }
        }

        public bool _IsPassword;
        public bool IsPassword
        {
            get { return _IsPassword; }
            set
            {
                _IsPassword = value; OnPropertychanged("IsPassword");
            }
        }

        public bool isVisible
        {
            get { return _isvisible; }
            set
            {
                _isvisible = value; OnPropertychanged("isVisible");
            }
        }
        public bool isRunning
        {
            get { return _isRunning; }
            set
            {
                _isRunning = value; OnPropertychanged("isRunning");
            }
        }

        public ConnexionPageViewModel()
        {
            IsPassword = true;
            ImageMotDePasse= "eyeslash.png";

        }
        public InfoPortable Connexion()
        {
            try
            {
                // The busy flags are set before the call and reset only on failure; on success
                // they stay set.
                isRunning = true;
                isVisible = true;
                string inputEncrypted = string.Empty;
                // Login and password are joined around a fixed separator, encoded as UTF-8 bytes,
                // then Base64-encoded and sent with the Connexion controller type.
                inputEncrypted = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Login+ "972971972" + MotDePasse));
                return Globals.serviceSynchro.InformationPortable((int)TypeControleur.Connexion, inputEncrypted);
                
            }
            catch (Exception exep)
            {
                isRunning = false;
                isVisible = false;
                throw exep;
            }
        }
        /// <summary>
        /// si la connexion est etablit, sauvegardé les informations sur le portable
        /// </summary>
        public void VerifierConnexion(InfoPortable infoPortable)
        {
            try
            {
               
                // A null result means the service found no user.
                if (infoPortable == null) throw new Exception("Utilisateur non-trouvé");
                // j'insere l'utilisateur dans la sqlLite s'il n'y est pas
                InscriptionPortableDB user = new InscriptionPortableDB();
                user.IdPortable = infoPortable.IdPortable;
                // Trim throws on a null name, which surfaces as an exception from this method.
                user.NomUser = infoPortable.NomProprio.Trim();
                user.PrenomUser = infoPortable.PrenomProprio.Trim();
                user.TelephoneUser = infoPortable.TelProprio;
                user.Email = infoPortable.Email;
                user.MotPassePortable = infoPortable.MotPassePortable;
                user.EstInscrit = true;
                user.Ctyp = infoPortable.Ctyp;
                user.EstForfaitJour = infoPortable.EstForfaitJour;
                user.EstAutorise = infoPortable.EstAutorise;
                user.DateEmbauche = infoPortable.DateEmbauche;
                user.Fonction = infoPortable.Fonction;

                user.TempsPauseDejeuner = infoPortable.TempsPauseDejeuner;
                // The user is saved and IdTablette is set before the authorisation check, so an
                // unauthorised user is still stored locally.
                Globals.serviceDao.InscriptionPortable(user);
                Globals.IdTablette = infoPortable.IdPortable;
                if (!user.EstAutorise) throw new Exception("Vous n'êtes pas autorisés à utiliser l'application");
                // cette méthode permet de charger la DB  au niveau tache etc pour charger les tableau déroulant
                try
                {
                    // Each follow-up load has its own try, so one failure does not stop the next;
                    // GererLien runs only if ChargerConfiguration succeeds.
                    Globals.serviceUtils.ChargerConfiguration();
                    Globals.serviceDao.GererLien(infoPortable.LiensLu);
                }
                catch (Exception) { }
                try
                {
                    Globals.serviceUtils.RecupererJourneeSollo();
                }
                catch (Exception) { }
                try
                {
                    Globals.serviceUtils.RecupererDemandeAbsenceDeSollo();
                }
                catch (Exception) { }


            }
            catch (Exception exep)
            {
                throw exep;
            }
        }
        private void OnPropertychanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
