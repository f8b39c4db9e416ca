/*
 * Edits one AbscenceDB record on a tabbed page through an AbscenceViewModel, which the page builds
 * after its XAML and sets as its binding context. Date and picker handlers rerun the view model's
 * calculation methods in a fixed order and call AfficherBravo last. Saving asks for confirmation
 * first. In Public connection mode the page also synchronises the record through a new
 * AbscencesViewModel and rebuilds the navigation stack around a ConnexionPage; in other modes it
 * pops itself.
 */
using MELRIREL.ENUMS;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using MELRIREL.VIEWSMODELS;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static MELRIREL.VIEWSMODELS.AbscencesViewModel;


namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbscencePage : TabbedPage
    {
        AbscenceViewModel abscenceViewModel;
        AbscenceDB _abscenceDB;


        public AbscencePage(AbscenceDB abscence)
        {
            _abscenceDB = abscence;
            InitializeComponent();

            // Runs after InitializeComponent, so the controls exist when BindingContext is set and
            // the data is loaded.
            Init();
        }

        void Init()
        {
            abscenceViewModel = new AbscenceViewModel(_abscenceDB);

            BindingContext = abscenceViewModel;

            abscenceViewModel.ChargerInfo();
        }

        /// <summary>
        /// Same sequence as the picker handler: taken count, day list, then posed days, with
        /// AfficherBravo after all three.
        /// </summary>
        private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            abscenceViewModel.CalculerNombreDeCongePris();
            abscenceViewModel.ChargerListeJoursConge();
            abscenceViewModel.CalculerNombreJoursPose();

            abscenceViewModel.AfficherBravo();
        }

        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            abscenceViewModel.CalculerNombreDeCongePris();
            abscenceViewModel.ChargerListeJoursConge();
            abscenceViewModel.CalculerNombreJoursPose();

            abscenceViewModel.AfficherBravo();
        }

        /// <summary>
        /// Reruns only the posed-days calculation; the taken count and day list are not reloaded.
        /// </summary>
        private void Conges_SelectedIndexChanged(object sender, EventArgs e)
        {
            abscenceViewModel.CalculerNombreJoursPose();
            abscenceViewModel.AfficherBravo();
        }

        /// <summary>
        /// The keyboard input type is set before the mode-specific information is loaded.
        /// </summary>
        private void ModeReponse_SelectedIndexChanged(object sender, EventArgs e)
        {
            abscenceViewModel.DefinirTypeSaisieClavier();
            abscenceViewModel.ChargerInformationSelonModeReponse();
        }

        async void ImageButton_Clicked(object sender, System.EventArgs e)
        {
            var Response = await DisplayAlert("MELRIREL", "Enregistrer", "Oui", "Non");
            if (Response == true)
            {
                try
                {
                    if(Globals.ModeConnexion==eModeConnexion.Public)
                    {
                        // A failed save or sync only shows its message; the navigation below still
                        // runs.
                        try
                        {
                            abscenceViewModel.Enregistrer();
                            AbscencesViewModel abscencesView = new AbscencesViewModel();
                            abscencesView.Synchroniser(abscenceViewModel.abscenceDB);
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("MELRIREL", ex.Message, "OK");                        
                        }

                        // Each call removes the page just under this one, e.g. [A,B,C,D,this]
                        // becomes [A,this].
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);

                        await Navigation.PushAsync(new ConnexionPage());

                        // Index 1 is this page in that example, leaving [A,ConnexionPage].
                        Navigation.RemovePage(Navigation.NavigationStack[1]);
                    }
                    else
                    {
                        abscenceViewModel.Enregistrer();
                        // Pops through the application's main page navigation, not this page's
                        // own.
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlert("MELRIREL", ex.Message, "OK");
                }
                
            }
        }



        private void Button_Clicked(object sender, System.EventArgs e)
        {
            abscenceViewModel.EstVisibleBravo = true;
        }
    }
}
