/*
 * Chooses the first page from the stored connection mode. With no stored mode the result is null,
 * and Connexion mode opens the login page. Any other mode records the device id, starts the
 * background service for registered users and opens the main page. The mode is also copied into
 * the globals for the rest of the app.
 */
using MELRIREL.ENUMS;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using MELRIREL.VIEWS;
using System;
using Xamarin.Forms;

namespace MELRIREL.VIEWSMODELS
{
    public class SplashScreenViewModel
    {
        public ModeDB GetMode()
        {
            return Globals.serviceDao.GetModeDB(); 
        }

        public Page GetPage()
        {
            Page p = null;
            ModeDB mode = GetMode();
            if (mode != null)
            {
                Globals.ModeConnexion = (eModeConnexion)mode.Mode;
                if (mode.Mode == (int)eModeConnexion.Connexion)
                    p = new ConnexionPage();
                else
                {
                    Globals.IdTablette = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
                    //lorsque l'utilisateur est incrit, je démarre le background service
                    if(Globals.EstInscrit)
                        BACKGROUNDSERVICE.BackgroundServiceAuthorisation.Start();
                    p = new MainPage();
                }
            }
            // Callers must handle null, which means no mode is stored yet.
            return p;
        }

        public void InsererChoix(int mode)
        {
            try
            {
                ModeDB mod = new ModeDB();
                mod.Mode = mode;
                Globals.serviceDao.InsererModeDB(mod);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
