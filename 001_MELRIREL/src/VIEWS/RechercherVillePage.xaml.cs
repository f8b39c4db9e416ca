/*
 * Popup page where the user searches for a city and hands the tapped city back to the view model
 * given at construction. Each appearance creates a new search view model as the binding context.
 * Each search-bar edit reruns the search on it, and a tap stores the city in the caller's
 * VilleSelected and closes the popup.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

using MELRIREL.TABLES;
using MELRIREL.VIEWSMODELS;

namespace MELRIREL.VIEWS {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RechercherVille : Rg.Plugins.Popup.Pages.PopupPage {

        public VillesSearchViewModel villesearchViewModel;
        /// <summary>
        /// Only a JourneeTravailViewModel or a JourneeTravailInterimViewModel receives the tapped
        /// city; any other object gets nothing.
        /// </summary>
        private  Object _obj;

        //INITIALISER  CONTEXT
        public RechercherVille(Object Context) {
            _obj = Context;
            InitializeComponent();
            // Bindings stay empty until OnAppearing runs Init.
            BindingContext = null;
        }

        protected override void OnAppearing() {
            Init();
            base.OnAppearing();
        }

        private void Init() {
            //remplir la liste des villes trouver
            this.villesearchViewModel = new VillesSearchViewModel();
            BindingContext = this.villesearchViewModel;
        }

        async void SearchBar_TextChanged(object sender, TextChangedEventArgs e) {
            // Any exception from the search is shown in an alert instead of escaping the async
            // void handler.
            try {
                //REMPLIR LA LISTE DES VILLES TROUVER 
                this.villesearchViewModel.RechercherVille(e.NewTextValue);
                BindingContext = this.villesearchViewModel;
            } catch (Exception ex) {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }

        async void ListView_ItemTapped(object sender, ItemTappedEventArgs e) {

            VilleDB ville = (VilleDB)e.Item;

            if (_obj is JourneeTravailViewModel) {
                JourneeTravailViewModel instance = (JourneeTravailViewModel)_obj;
                instance.VilleSelected = ville;
            }

            if (_obj is JourneeTravailInterimViewModel) {
                JourneeTravailInterimViewModel instance = (JourneeTravailInterimViewModel)_obj;
                instance.VilleSelected = ville;
            }
            // The popup closes even when no view model took the city.
            await Navigation.PopPopupAsync();
        }

    }
}
