/*
 * Holds this phone's owner registration for the account page. ChargerInfo must run first: it sets
 * infoPortable, using the stored registration or an empty one keyed by Globals.IdTablette, and
 * derives the interim and staff flags from Ctyp. VerifierSaisie checks the typed fields,
 * InscriptionPortable copies them into a local InscriptionPortableDB record, and
 * EnvoyerInscription sends infoPortable to the server while the busy flags are up.
 * InformationPortableWS passes a mode and a value straight to the server's lookup.
 */
using MELRIREL.ENTITE;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using System;

namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// "Mon compte": the owner's details of this phone, their local registration and the account
    /// calls to the server.
    /// </summary>
    public class InfoPortableViewModel : BaseViewModel
    {
        private bool _isvisible;
        private bool _isRunning;
        private bool _IsPassword;
        private string _ImageMotDePasse;

        public InfoPortable infoPortable { get; set; }
        public bool IsEstInterim { get; set; }
        public bool EstTeamMelriRel { get; set; }
        public TypeSalarieDB typeSalarieSelected { get; set; }

        public string IdentifiantPortable
        {
            // Read from Globals.IdTablette on every access, with no change notification.
            get { return Globals.IdTablette; }
        }

        public bool IsPassword
        {
            get { return _IsPassword; }
            set { _IsPassword = value; OnPropertyChanged(); }
        }

        public string ImageMotDePasse
        {
            get { return _ImageMotDePasse; }
            set { _ImageMotDePasse = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// isVisible and isRunning are raised together, and only by EnvoyerInscription, to show the
        /// page's busy state.
        /// </summary>
        public bool isVisible
        {
            get { return _isvisible; }
            set { _isvisible = value; OnPropertyChanged(); }
        }

        public bool isRunning
        {
            get { return _isRunning; }
            set { _isRunning = value; OnPropertyChanged(); }
        }

        public InfoPortableViewModel()
        {
            // Masked at first, with the icon the page gives to a masked password.
            IsPassword = true;
            ImageMotDePasse = "eye.png";
        }

        /// <summary>
        /// Loads the stored registration, or an empty one for this phone when there is none.
        /// </summary>
        public void ChargerInfo()
        {
            try
            {
                infoPortable = Globals.GetInfoPortable();
                // Every text field is set to an empty string rather than null, so later Trim and
                // IsNullOrWhiteSpace calls on a new registration do not meet null.
                if (infoPortable == null)
                    infoPortable = new InfoPortable
                    {
                        IdPortable = Globals.IdTablette,
                        NomProprio = string.Empty,
                        PrenomProprio = string.Empty,
                        TelProprio = string.Empty,
                        Email = string.Empty,
                        MotPassePortable = string.Empty,
                        Ctyp = string.Empty
                    };

                // Normalised before comparing: null becomes empty, then spaces are trimmed and the
                // text upper-cased, so " Team MelriRel " sets EstTeamMelriRel; any other value,
                // empty included, leaves both flags false.
                string ctyp = (infoPortable.Ctyp ?? string.Empty).Trim().ToUpper();
                IsEstInterim = ctyp == "INTERIM";
                EstTeamMelriRel = ctyp == "TEAM MELRIREL";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Checks the fields in screen order and throws at the first one that is null, empty or
        /// spaces, so only one message shows at a time; infoPortable must be loaded first.
        /// </summary>
        public void VerifierSaisie()
        {
            if (string.IsNullOrWhiteSpace(infoPortable.NomProprio))
                throw new Exception("Saisir le nom");
            if (string.IsNullOrWhiteSpace(infoPortable.PrenomProprio))
                throw new Exception("Saisir le prénom");
            if (string.IsNullOrWhiteSpace(infoPortable.TelProprio))
                throw new Exception("Saisir le numéro de portable");
            if (string.IsNullOrWhiteSpace(infoPortable.Email))
                throw new Exception("Saisir l'adresse email");
            if (string.IsNullOrWhiteSpace(infoPortable.MotPassePortable))
                throw new Exception("Saisir le mot de passe");
        }

        /// <summary>
        /// Stores infoPortable as this phone's registration, under Globals.IdTablette.
        /// </summary>
        public void InscriptionPortable(bool estInscrit)
        {
            try
            {
                InscriptionPortableDB user = new InscriptionPortableDB();
                user.IdPortable = Globals.IdTablette;
                // Names are trimmed and the other fields copied as typed; Trim needs non-null
                // names, which VerifierSaisie ensures when it is called before.
                user.NomUser = infoPortable.NomProprio.Trim();
                user.PrenomUser = infoPortable.PrenomProprio.Trim();
                user.TelephoneUser = infoPortable.TelProprio;
                user.Email = infoPortable.Email;
                user.MotPassePortable = infoPortable.MotPassePortable;
                // The caller says whether the phone counts as registered; the record always takes
                // Globals.IdTablette, not infoPortable.IdPortable.
                user.EstInscrit = estInscrit;
                user.Ctyp = infoPortable.Ctyp;
                user.EstForfaitJour = infoPortable.EstForfaitJour;
                user.EstAutorise = infoPortable.EstAutorise;
                user.DateEmbauche = infoPortable.DateEmbauche;
                user.Fonction = infoPortable.Fonction;
                user.TempsPauseDejeuner = infoPortable.TempsPauseDejeuner;
                Globals.serviceDao.InscriptionPortable(user);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends the registration to the server (POST /Mobile); a failure is passed on so the
        /// page stops there.
        /// </summary>
        public void EnvoyerInscription()
        {
            // Raised before the call and lowered in finally, so the busy state clears on success
            // and on failure alike.
            isRunning = true;
            isVisible = true;
            try
            {
                Globals.serviceSynchro.InscrirePortable(infoPortable);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                isRunning = false;
                isVisible = false;
            }
        }

        public InfoPortable InformationPortableWS(int mode, string valeur)
        {
            try
            {
                // Nothing is stored locally here; the server's result goes back to the caller
                // unchanged.
                return Globals.serviceSynchro.InformationPortable(mode, valeur);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
