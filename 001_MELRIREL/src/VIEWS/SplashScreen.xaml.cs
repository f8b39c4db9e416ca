/*
 * Shows the splash page for three seconds, then pushes the page the view model returns. When that
 * page is null, the user is asked for a connection mode, which is stored before the page is
 * requested again. On iOS the Perso mode is stored without asking. Elsewhere a yes/no alert
 * chooses between Perso and Connexion. Errors inside the try block appear in an alert.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MELRIREL.ENUMS;
using MELRIREL.VIEWSMODELS;
using Plugin.DeviceInfo;
using MELRIREL.UTILS;
using System.Threading.Tasks;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreen : ContentPage
    {
        private SplashScreenViewModel viewModel;

        public SplashScreen()
        {
            viewModel = new SplashScreenViewModel();
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // Fetched before the delay and before base.OnAppearing. A null result starts the
            // first-connection choice.
            var page = viewModel.GetPage();
            base.OnAppearing();
            await Task.Delay(3000);

            try
            {
                if (page == null)
                {
                    if(Device.RuntimePlatform == "iOS")
                    {
                        viewModel.InsererChoix((int)eModeConnexion.Perso);
                        Globals.IdTablette = CrossDeviceInfo.Current.Id;
                    }
                    else
                    {
                        // Answering "Oui" returns true and selects Perso, which also stores the
                        // device id.
                        bool ret = await DisplayAlert("MELRIREL", "Premiere connexion." + System.Environment.NewLine + "Installation en mode TELEPHONE portable?", "Oui", "Non");
                        if (ret)
                        {
                            viewModel.InsererChoix((int)eModeConnexion.Perso);
                            Globals.IdTablette = CrossDeviceInfo.Current.Id;
                        }
                        else
                        {
                            // This choice leaves Globals.IdTablette unset; the device id is
                            // recorded only in phone mode.
                            viewModel.InsererChoix((int)eModeConnexion.Connexion);
                        }
                    }

                    // Asked again so the mode just inserted can produce a page.
                    page = viewModel.GetPage();
                }
                await Navigation.PushAsync(page);
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "Ok");
            }
        }
    }
}
