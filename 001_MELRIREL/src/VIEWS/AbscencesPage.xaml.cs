/*
 * Lists absence requests through an AbscencesViewModel that Init recreates and rebinds each time
 * the page appears and after every send, delete or bulk synchronisation. Tapping a row or the new
 * button opens AbscencePage on an existing or blank AbscenceDB. Context menu items carry their
 * request in CommandParameter, and both per-item actions ask for confirmation and refuse requests
 * already marked EstSynchronise. Handler errors are shown as alerts with the exception message,
 * while a five-minute timer reloads the view model without reporting anything.
 */
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using MELRIREL.VIEWSMODELS;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbscencesPage : TabbedPage
    {

        /// <summary>
        /// Assigned only by Init, so it is null until the page first appears and is replaced by
        /// every later Init.
        /// </summary>
        AbscencesViewModel abscencesViewModel;

        public AbscencesPage()
        {
            InitializeComponent();
            Device.StartTimer(TimeSpan.FromMinutes(5), () =>
            {
                try
                {
                    // A tick before the first OnAppearing finds the field null; the empty catch
                    // absorbs that and any loading error, so the timer keeps its schedule.
                    abscencesViewModel.Chargement();
                }
                catch (Exception ex)
                {
                }
                // The timer fires every five minutes while this page is in the navigation stack,
                // and stops once it has left it.
                return Navigation.NavigationStack.Contains(this); // True = Repeat again, False = Stop the timer
            });
        }

        protected override void OnAppearing()
        {
            // Rebuilding here means every return to this page, such as coming back from
            // AbscencePage, binds a fresh view model.
            Init();
            base.OnAppearing();
        }

        private void Init()
        {
            this.abscencesViewModel = new AbscencesViewModel();
            this.BindingContext = abscencesViewModel;
        }

        private void ListView_ItemTapped(Object sender, ItemTappedEventArgs e)
        {
            // The tapped item is cast directly, so the list's items are expected to be AbscenceDB
            // rows.
            AbscenceDB abscence = (AbscenceDB)e.Item;
            if (abscence != null)
            {
                Navigation.PushAsync(new VIEWS.AbscencePage(abscence));
            }
        }


        private async void SynchroniserUnitaire_Clicked(object sender, EventArgs e)
        {
            try
            {
                bool result = await this.DisplayAlert("MELRIREL", "Envoyer cette demande?", "Oui", "Non");
                if (result)
                {
                    MenuItem menuItem = (MenuItem)sender;
                    AbscenceDB abscence = menuItem.CommandParameter as AbscenceDB;
                    // Throwing sends control into the catch, which reuses its alert to tell the
                    // user the request was already sent.
                    if (abscence.EstSynchronise) throw new Exception("Demande déjà synchronisée");
                    // Task.Run moves the send off the UI thread; the success alert and Init wait
                    // until it completes.
                    await Task.Run(() => this.abscencesViewModel.Synchroniser(abscence));
                    await DisplayAlert("MELRIREL", "Synchronisation éffectuée", "Ok");
                    Init();
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", ex.Message, "Ok");
            }
        }
        private async void Supprimer_Clicked(object sender, EventArgs e)
        {
            try
            {
                bool result = await this.DisplayAlert("MELRIREL", "Supprimer cette demande?", "Oui", "Non");
                if (result)
                {
                    MenuItem menuItem = (MenuItem)sender;
                    AbscenceDB abscence = menuItem.CommandParameter as AbscenceDB;
                    // Only requests not yet synchronised can be removed.
                    if (abscence.EstSynchronise) throw new Exception("Suppréssion impossible car cette demande est synchronisée");
                    this.abscencesViewModel.Supprimer(abscence);
                    Init();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", ex.Message, "Ok");
            }
        }
        private async void Nouveau_Clicked(object sender, EventArgs e)
        {
            // The same detail page used for editing receives a new, empty AbscenceDB.
            await this.Navigation.PushAsync(new VIEWS.AbscencePage(new AbscenceDB()));
        }

        private async void Synchroniser_Clicked(object sender, EventArgs e)
        {
            try
            {
                bool result = await this.DisplayAlert("MELRIREL", "Synchroniser les heures?", "Oui", "Non");
                if (result)
                {
                    // Unlike the single send, this call runs directly on the UI thread before Init
                    // rebinds the page.
                    this.abscencesViewModel.SynchroniserTous();
                    Init();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Shared by both tabs' lists; when Rafraichir throws, the catch ends the refresh and
        /// shows the error.
        /// </summary>
        private async void ListView_Refreshing(object sender, EventArgs e)
        {
            try
            {
                ListView listView = (ListView)sender;
                this.abscencesViewModel.Rafraichir();
                // On the success path the pull-to-refresh indicator is ended only after Rafraichir
                // has returned.
                listView.EndRefresh();
            }
            catch (Exception ex)
            {
                ((ListView)sender).EndRefresh();
                await DisplayAlert("MELRIREL", ex.Message, "Ok");
            }
        }

    }
}
