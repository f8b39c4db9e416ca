/*
 * Lists the pannes through a PannesViewModel that is rebuilt and set as the BindingContext each
 * time the page appears and after each action. Each action asks the user to confirm first.
 * Sync-all reloads only after the whole set has been synchronised. Delete and single sync act on
 * the item carried by the tapped menu entry. Any exception ends in an error alert instead of
 * propagating.
 */
using MELRIREL.ENTITE;
using MELRIREL.VIEWSMODELS;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PannesPage : ContentPage
    {
        /// <summary>
        /// Holds the view model currently bound to the page. It is replaced on every reload, so the
        /// handlers always act on the latest instance.
        /// </summary>
        PannesViewModel pannesViewModel;

        public PannesPage()
        {
            InitializeComponent();
            
        }

        protected override void OnAppearing()
        {
            // Reloading on every appearance keeps the list current with changes made while another
            // page was shown.
            Chargement();
            base.OnAppearing();
        }

        private async void SynchroniserAll_Clicked(object sender, System.EventArgs e)
        {
            try
            {

                var answer = await DisplayAlert("MELRIREL", "Synchroniser les pannes", "Oui", "Non");
                if (answer)
                {
                    pannesViewModel.SynchroniserPanne();
                    // A new view model is built after synchronising so that the bound list is
                    // reloaded. An exception from this constructor is caught by the catch below,
                    // not by the one in Chargement.
                    pannesViewModel = new PannesViewModel();
                    BindingContext = pannesViewModel;
                }
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }




        private async void Supprimer_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                var answer = await DisplayAlert("MELRIREL", "Supprimer cette panne", "Oui", "Non");
                if (answer)
                {
                    var menuItem = (MenuItem)sender;
                    //MenuItem casse la liaison quand il est utilisé avec BindingContext. C'est pourquoi on utilise CommandParameter
                    var panne = menuItem.CommandParameter as PanneDisplay;
                    // The panne comes from CommandParameter rather than from the menu item's
                    // BindingContext.
                    pannesViewModel.SupprimerPanne(panne);
                    // The page reloads after the delete so the removed panne disappears from the
                    // list.
                    Chargement();
                }
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }

        }



        private async void Synchroniser_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                var answer = await DisplayAlert("MELRIREL", "Synchroniser cette panne", "Oui", "Non");
                if (answer)
                {
                    var menuItem = (MenuItem)sender;
                    //MenuItem casse la liaison quand il est utilisé avec BindingContext. C'est pourquoi on utilise CommandParameter
                    var panne = menuItem.CommandParameter as PanneDisplay;
                    pannesViewModel.SynchroniserPanne(panne);
                    // The page reloads so the list shows the synchronised state of this panne.
                    Chargement();
                }
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }

        }

        /// <summary>
        /// If the view model constructor throws, the error is shown and the field and
        /// BindingContext keep their previous values, which are null on the first load.
        /// </summary>
        private async void Chargement()
        {
            try
            {
                pannesViewModel = new PannesViewModel();             
                BindingContext = pannesViewModel;
            }
            catch (System.Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }
    }


}
