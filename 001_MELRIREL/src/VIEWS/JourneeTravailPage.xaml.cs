/*
 * Code-behind for the page that edits one work day: it builds a JourneeTravailViewModel from the
 * record passed in, binds it, and passes picker, switch, stepper and time changes to it so it can
 * recompute totals and enable or disable entry zones. Picking a date runs a chain of checks
 * against days already entered, absences and the work calendar. Each failed check disables entry
 * and ends in an alert. Pickers are reselected by matching their display text, so the view model
 * must load its lists before SelectionnerElement runs. Saving asks for confirmation, then either
 * pops back or, in public connection mode, synchronises the day and rebuilds the navigation stack
 * around a ConnexionPage.
 */
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using MELRIREL.VIEWSMODELS;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JourneeTravailPage : ContentPage
    {
        /// <summary>
        /// Binding context for the edited day, created in Init and also handed to the city search
        /// popup, so a choice made there lands on this same instance.
        /// </summary>
        JourneeTravailViewModel journeeTravailViewModel;
        /// <summary>
        /// Used here only to synchronise the saved day in public connection mode.
        /// </summary>
        JourneesTravailViewModel journeesTravailViewModel;
        /// <summary>
        /// Record given to the constructor; Init wraps it in the view model.
        /// </summary>
        JourneeTravailDB _journee;
        public JourneeTravailPage(JourneeTravailDB journeeTravailDB)
        {
            journeesTravailViewModel = new JourneesTravailViewModel();
            _journee = journeeTravailDB;
            InitializeComponent();
            // Init runs after InitializeComponent because it sets SelectedIndex on pickers
            // declared in the XAML.
            Init();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        private void Init()
        {
            journeeTravailViewModel = new JourneeTravailViewModel(_journee);
            this.BindingContext = journeeTravailViewModel;

            // On opening, only a day dated today goes through the date checks. GestionDate is
            // async void and is not awaited, so Init carries on while its alert may still be
            // pending.
            if (_journee.Date == DateTime.Now.Date)
            {
                GestionDate(_journee.Date);
            }
            // Loading fills the pickers' item lists. Each stored selection is then matched by its
            // display text (Libelle, or LibelleFormate for vehicles), because pickers are selected
            // by index.
            journeeTravailViewModel.ChargerInfo();


            if (journeeTravailViewModel.typeEmploiSelected != null) SelectionnerElement(LstEmploi, journeeTravailViewModel.typeEmploiSelected.Libelle);
            if (journeeTravailViewModel.VehiculeSelected != null) SelectionnerElement(LstVehicule, journeeTravailViewModel.VehiculeSelected.LibelleFormate);
            if (journeeTravailViewModel.ChargementDechargementMatin != null) SelectionnerElement(LstUnit1, journeeTravailViewModel.ChargementDechargementMatin.Libelle);
            if (journeeTravailViewModel.ChargementDechargementMatin1 != null) SelectionnerElement(LstUnit2, journeeTravailViewModel.ChargementDechargementMatin1.Libelle);
            if (journeeTravailViewModel.ChargementDechargementSoir != null) SelectionnerElement(LstUnit3, journeeTravailViewModel.ChargementDechargementSoir.Libelle);
            if (journeeTravailViewModel.ChargementDechargementSoir1 != null) SelectionnerElement(LstUnit4, journeeTravailViewModel.ChargementDechargementSoir1.Libelle);
            journeeTravailViewModel.ChargerInfo();
        }

        /// <summary>
        /// Linear search comparing each item's ToString with text, ordinal and case-sensitive. For
        /// items ["A","B"] and text "B" the loop stops at i = 1. An empty picker is left untouched.
        /// </summary>
        private void SelectionnerElement(Picker picker, string text)
        {
            if (picker.Items.Count > 0)
            {
                int i = 0;
                bool trouve = false;
                while (i < picker.Items.Count && !trouve)
                {
                    if (picker.Items[i].ToString().Equals(text))
                    {
                        trouve = true;
                    }
                    else { i++; }
                }
                // No match sets -1, which clears the selection. Passing string.Empty therefore
                // clears a picker unless one of its items displays as an empty string.
                if (trouve) { picker.SelectedIndex = i; }
                else picker.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Saves only after the user confirms. An error from saving or navigating is shown once, in
        /// an alert.
        /// </summary>
        async void Sauvegarder_Clicked(System.Object sender, System.EventArgs e)
        {
            bool result = await DisplayAlert("MELRIREL", "Enregistrer", "Oui", "Non");
            if (result)
            {
                try
                {
                    // In public mode a failed save skips synchronisation and navigation and goes
                    // straight to the outer alert.
                    journeeTravailViewModel.Enregistrer();
                    if (Globals.ModeConnexion == ENUMS.eModeConnexion.Public)
                    {
                        try
                        {
                            // A synchronisation error is shown, but the code then carries on with
                            // the navigation below, so the page still leaves.
                            journeesTravailViewModel.SynchroniserUnitaire(journeeTravailViewModel.journeeTravail);
                        }
                        catch (Exception ex)
                        {
                            await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
                        }
                        // Stack [A, B, C, this] becomes [A, B, this], then [A, this]; the push
                        // gives [A, this, Connexion], and removing index 1 leaves [A, Connexion].
                        // With fewer than three pages the index is out of range, and the outer
                        // catch shows that error.
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                        await Navigation.PushAsync(new ConnexionPage());
                        Navigation.RemovePage(Navigation.NavigationStack[1]);
                    }
                    else
                        await Application.Current.MainPage.Navigation.PopAsync();
                }
                catch (Exception ex)
                {
                    await DisplayAlert("MELRIREL", ex.Message, "OK");
                }
            }
        }
        void TypeEmploi_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Picker picker = (Picker)sender;
                TypeEmploiDB typeEmploiSelected = (TypeEmploiDB)picker.SelectedItem;
                // The current vehicle's label is kept because the vehicle list is reloaded for the
                // new job type. If that vehicle is no longer offered, SelectionnerElement clears
                // the picker.
                string vehiculeSelect = string.Empty;
                if (journeeTravailViewModel.VehiculeSelected != null)
                    vehiculeSelect = journeeTravailViewModel.VehiculeSelected.LibelleFormate;
                journeeTravailViewModel.typeEmploiSelected = typeEmploiSelected;
                journeeTravailViewModel.GestionAffichageZone();
                journeeTravailViewModel.ChargerVehiculeSelonTypeEmploi();
                SelectionnerElement(LstVehicule, vehiculeSelect);
                journeeTravailViewModel.AfficherMasquerRepasChantier();
                try
                {
                    // The start time and entry state are re-derived from the calendar for the
                    // day's stored date. Any failure here is ignored so that the job type change
                    // still stands.
                    CalendrierJourneeTravailDB calendrierJourneeTravail = null;
                    calendrierJourneeTravail = journeeTravailViewModel.InformationDate(journeeTravailViewModel.journeeTravail.Date);
                    journeeTravailViewModel.DefinirHoraireDebutJourneeSuiteSelectionDate(calendrierJourneeTravail);
                    journeeTravailViewModel.DefinirEtatSaisieDebutJourneeSuiteSelectionDate(calendrierJourneeTravail);
                }
                catch (Exception) { }
            }
            catch (Exception)
            {

            }
        }

        void Villes_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Picker picker = (Picker)sender;
                VilleDB model = (VilleDB)picker.SelectedItem;
                // A null selection, such as the one raised when the picker is cleared, is ignored,
                // so the previously chosen city stays in the view model.
                if (model != null)
                    journeeTravailViewModel.VilleSelected = model;
            }
            catch (Exception)
            {
            }
        }
        void Vehicule_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Picker picker = (Picker)sender;
                DossierDB vehicule = (DossierDB)picker.SelectedItem;
                // Unlike the other pickers, a null selection is stored here, so clearing the
                // vehicle picker also clears VehiculeSelected.
                journeeTravailViewModel.VehiculeSelected = vehicule;
            }
            catch (Exception)
            {
            }
        }
        void Unite1_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Picker picker = (Picker)sender;
                UniteDB unite = (UniteDB)picker.SelectedItem;
                // Null is ignored, so clearing the picker alone keeps the old unit.
                // ImageButton_Clicked clears the view model value itself for that reason.
                if (unite != null)
                    journeeTravailViewModel.ChargementDechargementMatin = unite;
            }
            catch (Exception)
            {
            }
        }
        void Unite2_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Picker picker = (Picker)sender;
                UniteDB unite = (UniteDB)picker.SelectedItem;
                if (unite != null)
                    journeeTravailViewModel.ChargementDechargementMatin1 = unite;
            }
            catch (Exception)
            {
            }
        }
        void Unite3_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Picker picker = (Picker)sender;
                UniteDB unite = (UniteDB)picker.SelectedItem;
                if (unite != null)
                    journeeTravailViewModel.ChargementDechargementSoir = unite;
            }
            catch (Exception)
            {
            }
        }
        void Unite4_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                Picker picker = (Picker)sender;
                UniteDB unite = (UniteDB)picker.SelectedItem;
                if (unite != null)
                    journeeTravailViewModel.ChargementDechargementSoir1 = unite;
            }
            catch (Exception)
            {
            }
        }
        void TempsChargementDechargementMatin_Clicked(System.Object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            // The stepper value is a double and the cast truncates: 2.7 becomes 2 minutes of extra
            // time.
            int val = (int)e.NewValue;
            journeeTravailViewModel.journeeTravail.TempsAdditionnelMatin = val;
        }
        void TempsChargementDechargementSoir_Clicked(System.Object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            int val = (int)e.NewValue;
            journeeTravailViewModel.journeeTravail.TempsAdditionnelSoir = val;
        }
        private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                DateTime date = e.NewDate;
                GestionDate(date);
            }
            catch (Exception) { }
        }
        private async void GestionDate(DateTime date)
        {
            try
            {
                CalendrierJourneeTravailDB calendrierJourneeTravail = null;
                try
                {
                    // A lookup failure leaves the calendar entry null, which later ends in "Date
                    // non valide".
                    calendrierJourneeTravail = journeeTravailViewModel.InformationDate(date);
                }
                catch (Exception) { }
                JourneeTravailDB jr = new JourneeTravailDB();
                jr.Date = date;
                // A check only runs when the chosen date differs from the day being edited. It
                // builds a throwaway record that carries just the date for the DAO query.
                if ((journeeTravailViewModel.journeeTravail.Date != date) && (!Globals.serviceDao.JourneeTravailDejaSaisie(jr)))
                {
                    journeeTravailViewModel.ActiverDesactiverSaisie(false);
                    throw new Exception("Journée déjà saisie");
                }
                // Absence is checked before the calendar. An absent day is rejected even if the
                // company calendar marks it valid.
                if (journeeTravailViewModel.EstDateJourneeAbsence(date))
                {
                    journeeTravailViewModel.ActiverDesactiverSaisie(false);
                    throw new Exception("Saisie impossible vous êtiez absent ce jour toute la journée");
                }
                if (calendrierJourneeTravail != null)
                {
                    // Start times and entry state are reset only when no calendar day was selected
                    // yet or the selected one has another date, so choosing the same date again
                    // keeps times the user already edited.
                    if (journeeTravailViewModel.CalendrierJourneeSelected != null)
                    {
                        if (journeeTravailViewModel.CalendrierJourneeSelected.Date != date)
                        {
                            journeeTravailViewModel.DefinirHoraireDebutJourneeSuiteSelectionDate(calendrierJourneeTravail);
                            journeeTravailViewModel.DefinirEtatSaisieDebutJourneeSuiteSelectionDate(calendrierJourneeTravail);
                        }
                    }
                    else
                    {
                        journeeTravailViewModel.DefinirHoraireDebutJourneeSuiteSelectionDate(calendrierJourneeTravail);
                        journeeTravailViewModel.DefinirEtatSaisieDebutJourneeSuiteSelectionDate(calendrierJourneeTravail);
                    }
                    journeeTravailViewModel.CalendrierJourneeSelected = calendrierJourneeTravail;
                    // The date is stored before the Valide test, so a closed day is still recorded
                    // on the journey while entry stays disabled.
                    journeeTravailViewModel.journeeTravail.Date = date;
                    journeeTravailViewModel.ActiverDesactiverSaisie(calendrierJourneeTravail.Valide);
                    // Zone activation by date is only reached for a day the calendar marks valid.
                    if (!calendrierJourneeTravail.Valide) throw new Exception("Entreprise fermée");
                    journeeTravailViewModel.GestionActivationZoneSaisieSelonDate();

                }
                else
                {
                    journeeTravailViewModel.ActiverDesactiverSaisie(false);
                    throw new Exception("Date non valide");
                }
            }
            catch (Exception ex)
            {
                // Every check above reports by throwing. This single catch turns the exception
                // message into the alert.
                await DisplayAlert("MELRIREL","Erreur: "+ex.Message, "OK");
            }
        }
        void ChkRepas_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            
            // Checking the meal box first fills the end-of-morning and afternoon restart times,
            // then locks those fields. Unchecking unlocks them without resetting their values. The
            // total is recomputed either way.
            if (e.Value) journeeTravailViewModel.DefinirHoraireFinMatineeRepriseApresMidi();
            journeeTravailViewModel.ActiverDesactiverHoraireFinMatineeDebutAprem(!e.Value);
            journeeTravailViewModel.CalculerTempsTotalTravail();
        }

        void StepChargementDechargement_ValueChanged(System.Object sender, Xamarin.Forms.ValueChangedEventArgs e)
        {
            journeeTravailViewModel.CalculerTempsTotalTravail();
        }
        async void OnLabelTapped(System.Object sender, System.EventArgs e)
        {
            // Scrolls, with animation, to a fixed vertical offset in the ScrollView.
            await ScrlV.ScrollToAsync(0, 1268, true);
        }

        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // The popup gets this page's view model, so the city chosen there is set on the same
            // object this page binds to.
            await Navigation.PushPopupAsync(new RechercherVille(journeeTravailViewModel));
        }

        void TimePicker_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
            journeeTravailViewModel.CalculerTempsTotalTravail();
            // The total and the site meal visibility are recomputed only when a time picker loses
            // focus, not on each change.
            journeeTravailViewModel.AfficherMasquerRepasChantier();
        }
        void CheckBox_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            journeeTravailViewModel.CalculerTempsTotalTravail();
        }

        void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            ImageButton btn = (ImageButton)sender;
            // CommandParameter "1" to "4" selects which of the four load/unload slots to clear
            // (two morning, two evening). Any other value does nothing.
            switch (btn.CommandParameter.ToString())
            {
                case "1":
                    journeeTravailViewModel.QuantiteChargementDechargementMatin = null;
                    journeeTravailViewModel.ChargementDechargementMatin = null;
                    journeeTravailViewModel.CommentaireChargementDechargementMatin = string.Empty;
                    // The view model value is cleared before the picker, because the picker's
                    // null-ignoring handler would not clear it.
                    SelectionnerElement(LstUnit1, string.Empty);
                    break;
                case "2":
                    journeeTravailViewModel.QuantiteChargementDechargementMatin1 = null;
                    journeeTravailViewModel.ChargementDechargementMatin1 = null;
                    journeeTravailViewModel.CommentaireChargementDechargementMatin1 = string.Empty;
                    SelectionnerElement(LstUnit2, string.Empty);
                    break;
                case "3":
                    journeeTravailViewModel.QuantiteChargementDechargementSoir = null;
                    journeeTravailViewModel.ChargementDechargementSoir = null;
                    journeeTravailViewModel.CommentaireChargementDechargementSoir = string.Empty;
                    SelectionnerElement(LstUnit3, string.Empty);
                    break;
                case "4":
                    journeeTravailViewModel.QuantiteChargementDechargementSoir1 = null;
                    journeeTravailViewModel.ChargementDechargementSoir1 = null;
                    journeeTravailViewModel.CommentaireChargementDechargementSoir1 = string.Empty;
                    SelectionnerElement(LstUnit4, string.Empty);
                    break;
            }
        }
        void Switch_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            journeeTravailViewModel.CalculerTempsTotalTravail();
        }

        void Switch_Toggled_1(System.Object sender, Xamarin.Forms.ToggledEventArgs e)
        {
            // Same steps as ChkRepas_CheckedChanged, driven by a switch instead of a checkbox.
            if (e.Value) journeeTravailViewModel.DefinirHoraireFinMatineeRepriseApresMidi();
            journeeTravailViewModel.ActiverDesactiverHoraireFinMatineeDebutAprem(!e.Value);
            journeeTravailViewModel.CalculerTempsTotalTravail();
        }
    }
}
