/*
 * A Xamarin.Forms page for composing a social contact message. It wraps the given record in a view
 * model that it binds to the page, and its button handlers pass photo capture, file and gallery
 * selection, attachment removal, saving and syncing to that view model. Each failure is shown as
 * an alert instead of being thrown. After a save, the page either rebuilds the navigation stack
 * around the login page or pops back, depending on the global connection mode.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactSocialPage : ContentPage
    {
        MELRIREL.VIEWSMODELS.ContactSocialViewModel contactSocialViewModel;
        List<ENTITE.Fichier> fichierList;

        /// <summary>
        /// Creates the view model before InitializeComponent, so it already exists when the XAML is
        /// built, even though binding happens later in OnAppearing.
        /// </summary>
        public ContactSocialPage(ENTITE.ContactSocialDB contactSocial)
        {
            contactSocialViewModel = new VIEWSMODELS.ContactSocialViewModel(contactSocial);
            fichierList = new List<ENTITE.Fichier>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The binding is set on every appearance, so returning to this page rebinds the same
            // view model instance.
            BindingContext = contactSocialViewModel;
            base.OnAppearing();
        }

        async void Photo_Clicked(object sender, EventArgs e)
        {
            try
            {
                // After the capture completes, the binding context is assigned again with the same
                // instance.
                await contactSocialViewModel.PrendrePhoto();
                BindingContext = contactSocialViewModel;
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }

        void Button_Clicked_1(object sender, EventArgs e)
        {
        }

        async void Sauvegarder_Clicked(object sender, EventArgs e)
        {
            try
            {
                var reponse = await DisplayAlert("MELRIREL", "Envoyer ce message?", "Oui", "Non");

                if (reponse)
                {
                    // Saving comes first. Sync errors are caught separately, so a failed sync
                    // still lets the page navigate away after the local save.
                    contactSocialViewModel.Sauvegarder();
                    try
                    {
                        contactSocialViewModel.Synchroniser();
                    }
                    catch (Exception ex2)
                    {
                        await DisplayAlert("MELRIREL", "Erreur: " + ex2.Message, "OK");
                    }
                    if (UTILS.Globals.ModeConnexion == ENUMS.eModeConnexion.Public)
                    {                        
                        // Each removal takes the page just below this one. With a stack of [A, B,
                        // C, this], the removals leave [A, this], the push gives [A, this,
                        // Connexion], and removing index 1 leaves [A, Connexion].
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        await Navigation.PushAsync(new ConnexionPage());
                        Navigation.RemovePage(Navigation.NavigationStack[1]);
                    }
                    else
                    {
                        // In other modes, the page returns to the previous page.
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }

        async void SupprimerFichier_Clicked(object sender, EventArgs e)
        {
            var menuItem = ((MenuItem)sender);

            // The value is null when the menu item's parameter is not a FichierDB.
            var fichier = menuItem.CommandParameter as ENTITE.FichierDB;

            try
            {
                // Show confirm dialog
                var reponse = await DisplayAlert("MELRIREL", "Supprimer la capture", "Oui", "Non");

                if (reponse)
                {
                    contactSocialViewModel.SupprimerFichier(fichier);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }

        }

        void ContactsSynchro_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ContactsPage());
        }

        async void SelectionnerFichier_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The view model decides how the false flag is used.
                await contactSocialViewModel.SelectionnerFichier(false);
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }

        async void SelectionnerFichierGallerie_Clicked(object sender, EventArgs e)
        {
            try
            {
                await contactSocialViewModel.SelectionnerFichierGallerie(false);
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }
    }
}
