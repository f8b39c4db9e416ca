using ZXing;
using MELRIREL.TABLES;
using MELRIREL.VIEWSMODELS;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RechercheMateriel : ContentPage
    {
        RechercheMaterielViewModel rechercheMaterielViewModel;
        public RechercheMateriel()
        {
            InitializeComponent();
            rechercheMaterielViewModel = new RechercheMaterielViewModel();
            BindingContext = rechercheMaterielViewModel;
        }
        protected override void OnAppearing()
        {
            // Back from a breakdown report, the shown scanner analyses again.
            BarCode.IsAnalyzing = BarCode.IsVisible;
            base.OnAppearing();
         }

        /// <summary>
        /// async void, so the catch below is the only place lookup and navigation errors are
        /// reported.
        /// </summary>
        async void Rechercher(string text)
        {
            try
            {
                // Null or blank input does nothing, with no alert; references are upper-cased
                // before lookup because the search bar only upper-cases what it displays.
                if (text != null && text.Trim().Length > 0)
                {
                    DossierDB dossier = rechercheMaterielViewModel.RechercheDossier(text.ToUpper());
                    if (dossier != null)
                    {
                        bool answer = await DisplayAlert("MELRIREL", "Creer une panne pour: " + dossier.Dtyp + " " + dossier.Dlib, "Oui", "Non");
                        if (answer)
                            await Navigation.PushAsync(new DetailPage(dossier));
                    }
                    else
                        await DisplayAlert("MELRIREL", "Erreur: réference inconnue: " + text, "OK");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
            // A scan stopped the analysing; it starts again while this page is still shown.
            if (Navigation.NavigationStack.LastOrDefault() == this)
                BarCode.IsAnalyzing = BarCode.IsVisible;
        }

        private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            var txt = ((SearchBar)sender).Text;
            Rechercher(txt);
        }

        private void ZXingScannerView_OnScanResult(ZXing.Result result)
        {
            // ZXing raises OnScanResult off the UI thread, and Rechercher shows alerts and pushes
            // pages, so it must be marshalled to the main thread. Analysing stops at the first
            // read, so a code left in front of the camera is looked up once.
            BarCode.IsAnalyzing = false;
            Device.BeginInvokeOnMainThread(() => Rechercher(result.Text));
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            string txt = "Désactiver scanner";

            // The scanner view, its analysing and scanning flags and the overlay all follow one
            // visibility flag, so hiding the view also stops the camera.
            BarCode.IsVisible = !BarCode.IsVisible; 
            BarCode.IsAnalyzing = BarCode.IsVisible;
            BarCode.IsScanning = BarCode.IsVisible;
            scannerOverlay.IsVisible = BarCode.IsVisible;

            if (!BarCode.IsVisible) txt = "Activer scanner";
            ((Button)sender).Text = txt;
        }

        private void AfficherPannes_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new PannesPage());
        }

        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            try
            {
                // Equipment without its own reference is reported under the fixed reference
                // "ST00000", which must exist as a dossier or the "unknown reference" alert
                // appears.
                Rechercher("ST00000");
            }
            catch (Exception)
            {
            }
        }
    }
}
