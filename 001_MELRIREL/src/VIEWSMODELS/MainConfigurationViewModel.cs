using MELRIREL.UTILS;
using System;

namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// Settings page: the app version, emptying the local data and reloading the configuration.
    /// </summary>
    public class MainConfigurationViewModel : BaseViewModel
    {
        private bool _isvisible;
        private bool _isRunning;

        public string VersionApplication
        {
            get { return Globals.Version; }
        }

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

        /// <summary>
        /// Drops and recreates every table but the mode, so registration and unsent data are lost.
        /// </summary>
        public void CreerBdd()
        {
            try
            {
                Globals.serviceUtils.CreerDataBase();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reloads the configuration from the server; the busy flags are cleared even on failure.
        /// </summary>
        public void ChargerConfiguration()
        {
            isRunning = true;
            isVisible = true;
            try
            {
                Globals.serviceUtils.ChargerConfiguration();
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
    }
}
