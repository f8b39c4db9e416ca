/*
 * Shows the user's work days in a tabbed list bound to a JourneesTravailViewModel, and lets the
 * user sync them, delete them, add a new day, skip a day or open one for editing. Init builds a
 * fresh view model and rebinds the page each time the page appears and after most changes, so the
 * list shows the current stored state. All handlers work through the shared viewModel field.
 * Adding a day asks the view model which day comes next, checks Saturdays with the user, and then
 * lets AfficherEcran pick the entry page from the device's Ctyp. Errors appear as alerts titled
 * "MELRIREL".
 */
using System;
using System.Threading.Tasks;
using MELRIREL.ENTITE;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using MELRIREL.VIEWSMODELS;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JourneesTravailPage : TabbedPage
    {
        /// <summary>
        /// Set by Init, so every handler assumes OnAppearing has run at least once before it is
        /// used.
        /// </summary>
        private JourneesTravailViewModel viewModel;



        public JourneesTravailPage()
        {
            InitializeComponent();
            
            
        }

        protected override void OnAppearing()
        {
            // Init is not awaited, but nothing in it awaits before the assignment. So when
            // construction succeeds, the binding is set before base.OnAppearing runs.
            Init();
            base.OnAppearing();

        }

        /// <summary>
        /// A failing view model constructor is shown in an alert, leaving the previous
        /// BindingContext (or none) in place.
        /// </summary>
        private async void Init()
        {
            try
            {
                viewModel = new JourneesTravailViewModel();
                this.BindingContext = viewModel;

            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", ex.Message, "Ok");
            }
        }

        private async void Synchroniser_Clicked(object sender, EventArgs e)
        {
            try
            {

                var ret = await DisplayAlert("MELRIREL", "Synchroniser les heures?", "Oui", "Non");
                if (ret)
                {
                    // Runs on the UI thread, unlike the single-day sync. The days are marked as
                    // synchronised only after Synchroniser returns without throwing. If it throws,
                    // nothing is marked and the alert shows the message.
                    viewModel.Synchroniser();
                    viewModel.UpdateJourneesDbSynchronise();
                    viewModel = new JourneesTravailViewModel();
                    Init();

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", ex.Message, "Ok"); ;

            }
            
        }


        private async void Supprimer_Clicked(object sender, EventArgs e)
        {
            try
            {
                MenuItem item = ((MenuItem)sender);
               JourneeTravailDB journeeTravail = item.CommandParameter as JourneeTravailDB;
                // Only rows with a positive Id are acted on; any other row is ignored without a
                // prompt. A null CommandParameter throws here, and the catch shows that error.
                if (journeeTravail.Id > 0)
                {
                    var ret = await DisplayAlert("MELRIREL", "Supprimer la journée?", "Oui", "Non");
                    if (ret)
                    {
                        // This check comes after the confirmation, so for a synchronised day the
                        // user says yes and then sees this message in the alert.
                        if (journeeTravail.EstSynchronise)
                            throw new Exception("Suppréssion impossible car la journée est synchronisée");

                        viewModel.SupprimerJourneeTravail(journeeTravail);
                        viewModel = new JourneesTravailViewModel();
                        Init();
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", ex.Message, "Ok");

            }
        }
        private async void SynchroniserUnitaire_Clicked(object sender, EventArgs e)
        {
            JourneeTravailDB journeeTravail = null;
            try
            {
                MenuItem item = ((MenuItem)sender);
                journeeTravail = item.CommandParameter as JourneeTravailDB;

               
                if (journeeTravail.Id > 0)
                {
                    if (!journeeTravail.EstSynchronise)
                    {
                        var ret = await DisplayAlert("MELRIREL", "Synchroniser cette journée de travail?", "Oui", "Non");
                        if (ret)
                        {
                            if (journeeTravail.EstSynchronise)
                                throw new Exception("Journée déjà synchroinsée");

                            // The sync runs off the UI thread. The await then returns to the
                            // page's context, so the alert and Init that follow touch the UI from
                            // the right thread.
                            await Task.Run(() => viewModel.SynchroniserUnitaire(journeeTravail));
                            await DisplayAlert("MELRIREL", "Synchronisation éffectuée", "Ok");
                            Init();
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", ex.Message, "Ok"); 
                // Rebuilds after a failure too, so the list shows whatever state the failed sync
                // left behind.
                Init();
            }
        }


        private async void Nouveau_Clicked(object sender, EventArgs e)
        {
            try
            {
                 // If no device info is stored, the handler does nothing and shows no message.
                 InfoPortable infoPortable = Globals.GetInfoPortable();
                if (infoPortable != null)
                {
                    JourneeTravailDB jrnee = null;
                    bool Trouve = false;
                    // The loop ends only when a non-Saturday, an accepted Saturday or null comes
                    // back. After a refused Saturday, that date is stored as excluded and sent,
                    // and the view model is asked again.
                    while (!Trouve)
                    {
                        jrnee = viewModel.DeterminerJourACompleter();
                        if (jrnee != null)
                        {
                            if (viewModel.EstjoursSamedi(jrnee.Date))
                            {
                                // The date is formatted in the current culture, with the full
                                // weekday and month names, the day number and the four-digit year.
                                var ret = await DisplayAlert("MELRIREL", "Avez vous travaillé le " + jrnee.Date.ToString("dddd d MMMM yyyy"), "Oui", "Non");
                                if (ret)
                                    Trouve = true;
                                else
                                {
                                    viewModel.InsererJourExclu(jrnee.Date);
                                    // Exclusions are sent right after each insert. If sending
                                    // throws, the loop ends in the catch, and the date stays
                                    // excluded locally.
                                    Globals.serviceUtils.EnvoyerJourneesAExclure();
                                }
                            }
                            else
                            {
                                Trouve = true;
                            }
                        }
                        else
                        {
                            Trouve = true;
                        }
                    }
                    // Null means every day already has an entry. That case is reported through the
                    // exception, which leads to the alert and a rebuild.
                    if (jrnee != null)
                    {

                        AfficherEcran(infoPortable, jrnee);
                    }
                    else
                    {
                        throw new Exception("Tous les jours ont été saisis");
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", ex.Message, "Ok");
                Init();
            }
        }

        /// <summary>
        /// async void: the callers' try blocks never see what it throws, so an unknown Ctyp is
        /// shown here.
        /// </summary>
        private async void AfficherEcran(InfoPortable infoPortable, JourneeTravailDB jrnee)
        {
            try
            {
                // Trimmed and upper-cased before matching, so " interim " selects the interim
                // page. A null Ctyp throws here and is shown by the catch below.
                switch (infoPortable.Ctyp.Trim().ToUpper())
                {
                    case "TEAM MELRIREL":
                        await Navigation.PushAsync(new JourneeTravailPage(jrnee));
                        break;
                    case "INTERIM":
                            await Navigation.PushAsync(new JourneeTravailInterimPage(jrnee));
                        break;
                    default:
                        throw new Exception("Type salarié non-trouvé, contacter l'entreprise");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", ex.Message, "Ok");
            }
        }

        private  void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            JourneeTravailDB journeeTravail = (JourneeTravailDB)e.Item;
            // Null rows and rows without a positive Id do nothing. This handler picks the page
            // from the row's TypeEmploi, not from the device type as AfficherEcran does.
            if (journeeTravail != null && journeeTravail.Id > 0)
            {
                // The interim job types open the interim entry page; any other value opens the
                // standard page.
                if (journeeTravail.TypeEmploi == (int)Globals.TypeEmploiEnum.CONDUITE || journeeTravail.TypeEmploi == (int)Globals.TypeEmploiEnum.SERVICE || journeeTravail.TypeEmploi == (int)Globals.TypeEmploiEnum.RENFORT)
                {
                    Navigation.PushAsync(new JourneeTravailInterimPage(journeeTravail));

                }
                else
                {
                    Navigation.PushAsync(new JourneeTravailPage(journeeTravail));
                }
            }
        }

        private void ListView_ItemTapped1(object sender, ItemTappedEventArgs e)
        {
            ListView lstView = (ListView)sender;
            // Clears the selection the tap left, so the row does not stay highlighted.
            lstView.SelectedItem = null;

        }

        private async void ListView_Refreshing(object sender, EventArgs e)
        {
            ListView lstView = (ListView)sender;
            try
            {
                viewModel.Rafraichir();
                lstView.EndRefresh();
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", ex.Message, "Ok");
            }
            finally
            {
                // Runs on both paths, so the pull-to-refresh spinner stops even when Rafraichir
                // throws. On failure it runs only after the alert is dismissed, because the catch
                // awaits it.
                lstView.EndRefresh();

            }
        }

        private void ListView_ItemTapped_1(object sender, ItemTappedEventArgs e)
        {
            InfoPortable infoPortable = null;
            // Unlike the TypeEmploi-based handler, this one has no Id check, so any tapped row
            // opens the page chosen by the device type.
            JourneeTravailDB journeeTravail = (JourneeTravailDB)e.Item;
            infoPortable = Globals.GetInfoPortable();
            // Does nothing if no device info is stored.
            if (infoPortable != null)
                AfficherEcran(infoPortable, journeeTravail);

        }

        private  void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
         
          
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
           
        }

        private void MenuItem_Clicked(object sender, EventArgs e)
        {
            InfoPortable infoPortable = null;
            MenuItem item = ((MenuItem)sender);
            JourneeTravailDB journeeTravail = item.CommandParameter as JourneeTravailDB;
            infoPortable = Globals.GetInfoPortable();
            // Same routing as a tap: the page is chosen from the device's Ctyp, not from the row.
            if (infoPortable != null)
                AfficherEcran(infoPortable, journeeTravail);
        }

        private async void MenuItem_Clicked_1(object sender, EventArgs e)
        {
            MenuItem item = ((MenuItem)sender);
            JourneeTravailDB journeeTravail = item.CommandParameter as JourneeTravailDB;

            // The confirmation is outside the try, so only the steps after a "Oui" are covered by
            // the alert below.
            var ret = await DisplayAlert("MELRIREL", "Ignorer le " + journeeTravail.Date.ToString("dddd d MMMM yyyy"), "Oui", "Non");
            if (ret)
            {
                try
                {
                    viewModel.InsererJourExclu(journeeTravail.Date);
                    try
                    {
                        // A failure to send is ignored on purpose. The exclusion stays stored
                        // locally and the list is still refreshed.
                        Globals.serviceUtils.EnvoyerJourneesAExclure();
                    }
                    catch (Exception ex)
                    {

                    }
                    // Refreshes the current view model in place instead of rebuilding it with
                    // Init.
                    viewModel.Rafraichir();
                }
                catch (Exception ex)
                {
                    await DisplayAlert("MELRIREL", ex.Message, "Ok");
                }
            }
        }
    }
}
