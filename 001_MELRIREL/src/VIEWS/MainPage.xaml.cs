/*
 * Main menu page. Each time the page appears, it builds a new MainViewModel, loads it and binds it
 * to the page. A timer reloads that model every three minutes. In public connection mode, a second
 * timer can swap the page below this one for a ConnexionPage. Button taps are routed by each
 * ImageButton's CommandParameter to child pages or external links. Registration and authorisation
 * flags gate every route except configuration.
 */
using MELRIREL.ENTITE;
using MELRIREL.UTILS;
using MELRIREL.VIEWSMODELS;

using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Only OnAppearing assigns this field, while the timers and the button handler only read
        /// it.
        /// </summary>
        MainViewModel mainViewModel;
        public MainPage()
        {
            InitializeComponent();

            // The callback always returns true, so the reload repeats every three minutes. Any
            // exception from it is discarded, including one raised before OnAppearing has set
            // mainViewModel.
            Device.StartTimer(TimeSpan.FromMinutes(3), () =>
            {
                try
                {
                    mainViewModel.Chargement();
                }
                catch (Exception) { }
                return true;
            });

            if (Globals.ModeConnexion == ENUMS.eModeConnexion.Public)
            {
                Device.StartTimer(TimeSpan.FromSeconds(50), () =>
                 {
                     // For example, stack [A, B, Main] has count 3, so B at index 1 is removed and
                     // ConnexionPage is pushed on top. Returning false then stops this timer. If
                     // the removal throws, the callback returns true and checks again 50 seconds
                     // later.
                     if (this.Navigation.NavigationStack.Count == 3)
                     {
                         try
                         {
                             this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
                             this.Navigation.PushAsync(new ConnexionPage());
                             return false;
                         }
                         catch (Exception) { }
                     }
                     return true;
                 });
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                // A fresh model is built on every appearance, so coming back from a child page
                // reloads the data.
                mainViewModel = new MainViewModel();
                mainViewModel.Chargement();
                this.BindingContext = mainViewModel;
            }
            catch (Exception ex)
            {
                // Load failures are shown to the user, and base.OnAppearing still runs after the
                // alert.
                await this.DisplayAlert("MELRIREL", ex.Message, "OK");
            }
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back button, so the user cannot leave this page
            // that way.
            return true;
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                ImageButton button = (ImageButton)sender;

                // When either flag is false, only parameter "9" (configuration) still navigates.
                // Otherwise an alert names the missing registration first, and the missing
                // authorisation only when the user is registered.
                if (Globals.EstInscrit && Globals.EstAuthorise)
                {
                    // Parameters "1" to "9" are handled here, and any other value does nothing.
                    switch (button.CommandParameter.ToString())
                    {
                        case "1":
                            await this.Navigation.PushAsync(new RechercheMateriel());
                            break;
                        case "2":
                            await this.Navigation.PushAsync(new AbscencesPage());
                            break;
                        case "3":
                            await this.Navigation.PushAsync(new JourneesTravailPage());
                            break;
                        case "4":
                            // Cases 4, 5, 7 and 8 each open their link only when the link object
                            // and its URL are present. UpdateLienLu runs only after OpenAsync
                            // returns, so a launch that throws skips it and goes to the catch
                            // below.
                            if (mainViewModel.LienCharte != null && !string.IsNullOrEmpty(mainViewModel.LienCharte.Lien))
                            {
                                await Launcher.OpenAsync(mainViewModel.LienCharte.Lien);
                                mainViewModel.UpdateLienLu(mainViewModel.LienCharte);
                            }
                            break;
                        case "5":
                            if (mainViewModel.LienLivretAccueil != null && !string.IsNullOrEmpty(mainViewModel.LienLivretAccueil.Lien))
                            {
                                await Launcher.OpenAsync(mainViewModel.LienLivretAccueil.Lien);
                                mainViewModel.UpdateLienLu(mainViewModel.LienLivretAccueil);
                            }
                            break;
                        case "6":
                            await this.Navigation.PushAsync(new ContactSocialPage(new ContactSocialDB()));
                            break;

                        case "7":
                            if (mainViewModel.LienReglement != null && !string.IsNullOrEmpty(mainViewModel.LienReglement.Lien))
                            {
                                await Launcher.OpenAsync(mainViewModel.LienReglement.Lien);
                                mainViewModel.UpdateLienLu(mainViewModel.LienReglement);
                            }
                            break;
                        case "8":
                            if (mainViewModel.LienQuizz != null && !string.IsNullOrEmpty(mainViewModel.LienQuizz.Lien))
                            {
                                await Launcher.OpenAsync(mainViewModel.LienQuizz.Lien);
                                mainViewModel.UpdateLienLu(mainViewModel.LienQuizz);
                            }
                            break;
                        case "9":
                            await this.Navigation.PushAsync(new MainConfiguration());
                            break;
                        default:
                            break;
                    }
                }
                else
                    if (button.CommandParameter.ToString().Equals("9"))
                        await this.Navigation.PushAsync(new MainConfiguration());
                    else
                        if (!Globals.EstInscrit)
                        await this.DisplayAlert("MELRIREL", "Vous devez vous inscrire pour acceder à cette fonctionnalité", "OK");
                    else
                            if (!Globals.EstAuthorise)
                        await this.DisplayAlert("MELRIREL", "Vous devez être authorisé pour acceder à cette fonctionnalité", "OK");

            }
            catch (Exception ex)
            {
                // Every failure in this handler ends here as an alert, including a sender that is
                // not an ImageButton.
                await this.DisplayAlert("MELRIREL", ex.Message, "OK");
            }

        }

    }
}
