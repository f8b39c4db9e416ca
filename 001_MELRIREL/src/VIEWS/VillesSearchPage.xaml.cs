/*
 * A popup page for searching cities (villes) by typing in a search bar. Each time the page appears
 * it gets a fresh VillesSearchViewModel as its binding context, and each text change passes the
 * new text to that view model's RechercherVille.
 */
using MELRIREL.VIEWSMODELS;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VillesSearchPage : Rg.Plugins.Popup.Pages.PopupPage
    {

        public VillesSearchViewModel villesearchViewModel;
        public VillesSearchPage(object me)
        {
            InitializeComponent();
            
        }

        protected override void OnAppearing()
        {
            Init();
            base.OnAppearing();
        }

        /// <summary>
        /// Runs on every OnAppearing, so reopening the popup replaces the view model and drops any
        /// earlier search state.
        /// </summary>
        private void Init()
        {
            villesearchViewModel = new VillesSearchViewModel();
            this.BindingContext = villesearchViewModel;
        }

       
        /// <summary>
        /// Calls RechercherVille with the search bar's full current text on every keystroke. Any
        /// exception it throws is shown to the user as an alert instead of being propagated.
        /// </summary>
        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                villesearchViewModel.RechercherVille(e.NewTextValue);
                this.BindingContext = villesearchViewModel;

            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }
    }
}
