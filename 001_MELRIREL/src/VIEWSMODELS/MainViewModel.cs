using MELRIREL.ENTITE;
using MELRIREL.ENUMS;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using System;
using System.Globalization;

namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// Menu of the app: welcome title, today's date, which tiles are shown and the company's
    /// document links. Reloaded on each appearance and by the page's timer.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        private InfoPortable _infoPortable;
        private string _LibelleJounee;
        private bool _IsVisibleMenu;
        private bool _IsVisibleMenuSaisieHeure;
        private bool _IsVisibleParametre;

        public InfoPortable infoPortable
        {
            get { return _infoPortable; }
            set { _infoPortable = value; OnPropertyChanged(); }
        }

        public string LibelleJounee
        {
            get { return _LibelleJounee; }
            set { _LibelleJounee = value; OnPropertyChanged(); }
        }

        public bool IsVisibleMenu
        {
            get { return _IsVisibleMenu; }
            set { _IsVisibleMenu = value; OnPropertyChanged(); }
        }

        public bool IsVisibleMenuSaisieHeure
        {
            get { return _IsVisibleMenuSaisieHeure; }
            set { _IsVisibleMenuSaisieHeure = value; OnPropertyChanged(); }
        }

        public bool IsVisibleParametre
        {
            get { return _IsVisibleParametre; }
            set { _IsVisibleParametre = value; OnPropertyChanged(); }
        }

        public LienDB LienCharte { get; set; }
        public LienDB LienLivretAccueil { get; set; }
        public LienDB LienReglement { get; set; }
        public LienDB LienQuizz { get; set; }

        public void Chargement()
        {
            try
            {
                infoPortable = Globals.GetInfoPortable();
                LibelleJounee = DateTime.Now.ToString("dddd d MMMM yyyy", new CultureInfo("fr-FR"));

                // The tiles stay shown: the click handler itself warns a phone that is not
                // registered or not authorised.
                IsVisibleMenu = true;
                IsVisibleMenuSaisieHeure = infoPortable == null || !infoPortable.EstForfaitJour;
                IsVisibleParametre = Globals.ModeConnexion == eModeConnexion.Perso;

                LienCharte = Globals.serviceDao.GetLienDB((int)eLien.Charte);
                LienLivretAccueil = Globals.serviceDao.GetLienDB((int)eLien.LivretAccueil);
                LienReglement = Globals.serviceDao.GetLienDB((int)eLien.Reglement);
                LienQuizz = Globals.serviceDao.GetLienDB((int)eLien.Quizz);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Marks the link read here; the background service reports it to the server later.
        /// </summary>
        public void UpdateLienLu(LienDB lien)
        {
            try
            {
                lien.EstLu = true;
                lien.Synchronise = false;
                Globals.serviceDao.UpdateLienDB(lien);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
