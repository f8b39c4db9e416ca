/*
 * Login screen. The constructor builds the view model, calls the database creation utility and
 * binds the page to the model. The button handler runs the model's Connexion off the UI thread,
 * passes its result to VerifierConnexion, then pushes MainPage; any exception resets isRunning and
 * shows its message. Other handlers toggle password visibility and open a popup for requesting a
 * password.
 */
using MELRIREL.ENTITE;
using MELRIREL.VIEWSMODELS;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnexionPage : ContentPage
    {
        private ConnexionPageViewModel connexionPageViewModel;

        public ConnexionPage()
        {
            this.connexionPageViewModel = new ConnexionPageViewModel();
            UTILS.Globals.serviceUtils.CreerDataBase();
            InitializeComponent();
            this.BindingContext = this.connexionPageViewModel;

        }

        protected override void OnAppearing()
        {
            // With three or more pages stacked, the page just below this one is removed (stack of
            // 3 drops index 1); removal exceptions are swallowed.
            if (Navigation.NavigationStack.Count > 2)
            {
                try
                {
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                }
                catch (Exception) { }
            }
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back button, so it never leaves this page.
            return true;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                InfoPortable infoPortable = await ConnecterAsync();
                this.connexionPageViewModel.VerifierConnexion(infoPortable);
                await Navigation.PushAsync(new MainPage());
            }
            catch (Exception ex)
            {
                this.connexionPageViewModel.isRunning = false;
                await this.DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "Ok");
            }


        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            this.connexionPageViewModel.IsPassword = !this.connexionPageViewModel.IsPassword;
            // The icon defaults to eyeslash.png and becomes eye.png while the text is masked.
            this.connexionPageViewModel.ImageMotDePasse = "eyeslash.png";
            if (this.connexionPageViewModel.IsPassword)
            {
                this.connexionPageViewModel.ImageMotDePasse = "eye.png";
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PushPopupAsync(new DemandeEnvoiMotDePassePage());
        }
        private async Task<InfoPortable> ConnecterAsync()
        {
            // Task.Run keeps the blocking Connexion call off the UI thread.
            return await Task.Run(() => this.connexionPageViewModel.Connexion());
        }
    }
}
