/*
 * Shows one dossier through a view model and lets the user attach a photo or a gallery file,
 * delete an attachment, and save a report. The view model is built once in the constructor and set
 * as the binding context each time the page appears. Saving asks for confirmation, stores the
 * report through the view model, and then passes the stored record to synchronisation. A
 * synchronisation error is shown, but the page still navigates away. How the navigation stack is
 * trimmed after saving depends on the global connection mode.
 */
using MELRIREL.ENUMS;
using MELRIREL.ENTITE;
using MELRIREL.SERVICES;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using MELRIREL.VIEWSMODELS;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailPage : ContentPage {

        /// <summary>
        /// Created once per page instance, so whatever it holds stays in place each time the page
        /// reappears.
        /// </summary>
        DetailViewModel detailViewModel;
        public DossierDB dossier;

        public DetailPage(DossierDB dossier) {
            this.dossier = dossier;
            this.detailViewModel = new DetailViewModel(this.dossier);
            InitializeComponent();
        }

        protected override void OnAppearing() {
            ChargerElement();
            base.OnAppearing();
        }
        public void ChargerElement() {
            try {
                BindingContext = detailViewModel;
            } catch (Exception e) {
            }
        }
        /// <summary>
        /// If saving throws, the outer catch shows the error and skips both synchronisation and
        /// navigation. If only synchronisation throws, the inner catch shows it and navigation
        /// still runs.
        /// </summary>
        async void Save_Clicked(System.Object sender, System.EventArgs e) {
            var retour = await DisplayAlert("MELRIREL", "Sauvegarder ce signalement", "Oui", "Non");
            if (retour) {
                try {
                    var panneDB = Sauvegarder();
                    try {
                        Synchroniser(panneDB);
                        await DisplayAlert("MELRIREL", "Votre remarque a été prise en compte", "OK");
                    } catch (Exception ex) {
                        await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
                    }
                    // In this mode the page just below this one is removed, then this page is
                    // popped. For example, the stack [A, B, this] loses B first. A failed removal
                    // is ignored so that the pop still happens.
                    if (Globals.ModeConnexion == ENUMS.eModeConnexion.Perso) {
                        try {
                            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        } catch (Exception ex) {
                        }
                        await Application.Current.MainPage.Navigation.PopAsync();
                    } else {
                        // Needs at least five pages on the stack. The page just below this one is
                        // removed first, then index 2 before index 1 so that the first removal
                        // does not shift the second: [A, B, C, D, this] becomes [A, this], and the
                        // login page removes this one when it appears. A failure here reaches the
                        // outer catch after the report is already saved.
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        Navigation.RemovePage(Navigation.NavigationStack[2]);
                        Navigation.RemovePage(Navigation.NavigationStack[1]);
                        await Navigation.PushAsync(new ConnexionPage());
                    }
                } catch (Exception ex) {
                    await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
                }
            }

        }
        /// <summary>
        /// Returns the record the view model stored, so that it can be handed to Synchroniser. Any
        /// exception goes on to the caller.
        /// </summary>
        PanneDB Sauvegarder() {
            try {
                return detailViewModel.Sauvegarder();
            } catch (Exception ex) {
                throw ex;
            }
        }
        /// <summary>
        /// Errors go on to Save_Clicked, whose inner catch reports them.
        /// </summary>
        void Synchroniser(PanneDB panneDB) {
            try {
                detailViewModel.Synchroniser(panneDB);
            } catch (Exception ex) {
                throw ex;
            }

        }
        /// <summary>
        /// A failure while taking a photo is shown in an alert and leaves the page as it is.
        /// </summary>
        async void Photo_Clicked(System.Object sender, System.EventArgs e) {
            try {
                await detailViewModel.PrendrePhoto();
            } catch (Exception ex) {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }
        async void SelectionnerFichierGallerie_Clicked(System.Object sender, System.EventArgs e) {
            try {
                await detailViewModel.SelectionnerFichierGallerie(false);
            } catch (Exception ex) {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }
        /// <summary>
        /// The file to delete comes from the menu item's CommandParameter. The "as" cast gives null
        /// when that parameter is not a FichierDB.
        /// </summary>
        async void MenuItem_Clicked(System.Object sender, System.EventArgs e) {
            var menuItem = (Xamarin.Forms.MenuItem)sender;
            FichierDB fichier = menuItem.CommandParameter as FichierDB;
            try {
                // Nothing is removed unless the user answers "Oui".
                bool result = await DisplayAlert("MELRIREL", "Supprimer la capture", "Oui", "Non");
                if (result) {
                    detailViewModel.SupprimerFichier(fichier);
                }
            } catch (Exception ex) {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }
    }
}
