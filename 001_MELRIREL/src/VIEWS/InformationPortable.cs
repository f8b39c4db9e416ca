/*
 * A Xamarin.Forms page for registering the device's profile. Init builds an InfoPortableViewModel,
 * loads it with ChargerInfo, binds it and sets the two radio buttons from its flags. On the
 * register tap, the radio states are copied back, the input is checked, the user confirms, and
 * EnvoyerInscription runs on a background task between the two InscriptionPortable calls. The app
 * then exits if the profile is not authorised, or removes the previous page and pops back.
 * ChargerInfoPortable reruns Init to rebuild the model; the popup page is given this page
 * instance.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformationPortable : ContentPage
    {
        /// <summary>
        /// Replaced with a new instance on every Init call, so every handler works on the latest
        /// model.
        /// </summary>
        MELRIREL.VIEWSMODELS.InfoPortableViewModel infoPortableView;
       
	public InformationPortable ()
        {
            InitializeComponent();
            Init();
            
        }
        private void Init()
        {
            // If ChargerInfo throws, the field already holds the new model, but the binding
            // context and radio buttons are not updated because the error is swallowed.
            try
            {
                infoPortableView = new VIEWSMODELS.InfoPortableViewModel();
                infoPortableView.ChargerInfo();
                this.BindingContext = infoPortableView;
                rb1.IsChecked = infoPortableView.IsEstInterim;
                rb2.IsChecked = infoPortableView.EstTeamMelriRel;
            }


            catch (Exception)
            {

            }
        }

        protected override void OnAppearing()
        {
           
            base.OnAppearing();
        }
        public void ChargerInfoPortable()
        {
                Init();
        }
        
        private async void Inscrire_Clicked(object sender, EventArgs e)
        {

            try
            {
                // Copied back before VerifierSaisie so the check sees the current radio choice;
                // any exception here reaches the catch before the confirmation prompt.
                infoPortableView.EstTeamMelriRel = rb2.IsChecked;
                infoPortableView.IsEstInterim = rb1.IsChecked;
                infoPortableView.VerifierSaisie();
                bool response = await this.DisplayAlert("MELRIREL", "Sauvegarder?", "Oui", "Non");
                if (response == true)
                {
                    // Only rb2 decides this: checked gives "TEAM Melrirel", anything else gives
                    // "Interim", even when neither radio is checked.
                    infoPortableView.infoPortable.Ctyp = infoPortableView.EstTeamMelriRel == true ? "TEAM Melrirel" : "Interim";
                    // InscriptionPortable is called twice, with false before EnvoyerInscription
                    // and with true after it; the order of these three calls is kept as is.
                    infoPortableView.InscriptionPortable(false);
                    await Envoyer_message_encours();
                    infoPortableView.InscriptionPortable(true);
                    await  this.DisplayAlert("MELRIREL", "Sauvegarde effectuée.", "OK");
                    if (infoPortableView.infoPortable.EstAutorise == false)
                    {
                        await  this.DisplayAlert("MELRIREL", "Vous allez recevoir un SMS  qui vous informera de la disponibilité de l'application pour votre profil."+Environment.NewLine+"Merci ", "OK");
                        Environment.Exit(0);
                    }
                    else
                    {
                        // Removes the page just below this one; with three pages stacked, index 1
                        // goes, so PopAsync then returns to the first page. This needs at least
                        // two pages on the stack.
                        this.Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
                    }

                   

                }


            }
            catch (Exception ex)
            {

                // Resets the model's busy flags so the page is usable again after the error is
                // shown.
                infoPortableView.isRunning = false;
                infoPortableView.isVisible = false;
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
               
            }
        }
        private  void InfoPortableWS_Clicked(object sender, EventArgs e)
        {

            Navigation.PushPopupAsync(new VIEWS.RecuperationPortable(this));
        }
        private void TypeSalarie_Clicked(object sender, EventArgs e)
        {
            Picker pk=(Picker)sender;
            // A null selection leaves the model's current type unchanged.
            TABLES.TypeSalarieDB res = (TABLES.TypeSalarieDB)pk.SelectedItem;
            if (res != null)
                infoPortableView.typeSalarieSelected = res;

        }
        /// <summary>
        /// Linear search comparing each item's ToString with text; with items A, B, C and text "B"
        /// the index becomes 1. An empty picker or no match leaves SelectedIndex untouched.
        /// </summary>
        private void SelectionnerElement(Picker picker, string text)
        {
            int selectIndex;
            bool selectionne = false;
            if (picker.Items.Count > 0)
            {

                selectIndex = 0;
                while (selectIndex < picker.Items.Count && !selectionne)
                {
                    if (picker.Items[selectIndex].ToString().Equals(text))
                    {
                        selectionne = true;
                    }
                    else
                    {
                        selectIndex++;
                    }

                }


                if (selectionne)
                {
                    picker.SelectedIndex = selectIndex;
                }

            }
        }
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            // After the toggle the icon is "eye.png" when IsPassword is true, otherwise
            // "eyeslash.png".
            infoPortableView.IsPassword = !infoPortableView.IsPassword;
            infoPortableView.ImageMotDePasse  = "eyeslash.png";
            if (infoPortableView.IsPassword == true)
            {
                infoPortableView.ImageMotDePasse = "eye.png";
            }
        }
        private async Task Envoyer_message_encours()
        {
            // Runs the synchronous send on the thread pool; its exceptions surface at the await
            // and reach the caller's catch.
            await Task.Run(() => infoPortableView.EnvoyerInscription());

        }

}
}
