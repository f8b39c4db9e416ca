/*
 * Sets up the shared services in Globals, creates the database and opens the splash screen, then
 * ties the background services to the app lifecycle. GetMode reads through Globals.serviceDao, so
 * it only works after the constructor has run. Sleep stops both background services, and resume
 * restarts them.
 */
using MELRIREL.BACKGROUNDSERVICE;
using MELRIREL.Dao;
using MELRIREL.ENUMS;
using MELRIREL.SERVICES;
using MELRIREL.TABLES;
using MELRIREL.VIEWS;
using MELRIREL.UTILS;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL
{
    public partial class App : Application
    {
        public ModeDB GetMode()
        {
            return  Globals.serviceDao.GetModeDB();
        }
        public App()
        {
            InitializeComponent();
            Globals.serviceDao = new ServiceDao();
            Globals.serviceSynchro = new ServiceSynchro();
            Globals.serviceUtils = new ServiceUtils();
            // Both minimum dates are the first of the current month minus 15 days; for example,
            // any day in March of a non-leap year gives 14 February.
            Globals.MinDatehistorique =new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddDays(-15);
            Globals.MinDateAbsence = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddDays(-15);
            try
            {
                try
                {
                    // A failed database creation is swallowed, so the splash screen is still set.
                    Globals.serviceDao.CreerDataBase();
                }
                catch (Exception)
                {
                }

                MainPage = new NavigationPage(new SplashScreen());
            }
            catch (Exception)
            {
            }
        }
        protected override void OnStart()
        {
            // Only synchronisation starts here; authorisation waits for a resume.
            BackgroundService.Start();

        }

        protected override void OnSleep()
        {
            BackgroundServiceAuthorisation.Stop();
            BackgroundService.Stop();
        }

        protected override void OnResume()
        {
            ModeDB mode = GetMode();
            // With no stored mode, the tablet id and authorisation are skipped.
            if (mode != null)
            {

                Globals.IdTablette = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
                // Authorisation runs only in Perso mode; synchronisation restarts below regardless.
                if (mode.Mode == (int)eModeConnexion.Perso)
                    BackgroundServiceAuthorisation.Start();
            }

            BackgroundService.Start();
        }
    }
}
