/*
 * Lets the user enter one temp work day and save it. The constructor stores the given day and
 * creates a second view model used only for syncing. Init builds the main view model, makes it the
 * binding context, checks the date when the day is today, loads data and preselects two pickers by
 * label. Date selection goes through GestionDate, which turns input on or off and shows each
 * failed check as an alert. Time, checkbox and switch handlers keep linked times equal and
 * recompute totals, and saving asks for confirmation, then either syncs the day or pops the page,
 * depending on the connection mode.
 */
using MELRIREL.TABLES;
using MELRIREL.VIEWSMODELS;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MELRIREL.UTILS;
using Rg.Plugins.Popup.Extensions;

namespace MELRIREL.VIEWS
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JourneeTravailInterimPage : ContentPage
	{
		/// <summary>
		/// Main view model, created in Init rather than in the constructor; every event handler
		/// uses it, so Init must have run before any UI event fires.
		/// </summary>
		private JourneeTravailInterimViewModel journeeTravailInterimViewModel;
        /// <summary>
        /// Only used after saving, to synchronize the single saved day in Public connection mode.
        /// </summary>
        private JourneesTravailViewModel journeesTravailViewModel;
        /// <summary>
        /// The day passed by the caller; Init reads its Date and hands it to the main view model.
        /// </summary>
        private JourneeTravailDB _journee;

		/// <summary>
		/// _journee is set before Init because Init reads it, and InitializeComponent runs first
		/// because Init's SelectionnerElement calls use the x:Name pickers LstEmploi and
		/// LstVehicule, which it creates.
		/// </summary>
		public JourneeTravailInterimPage(JourneeTravailDB journee)
		{
            _journee = journee;
            journeesTravailViewModel = new JourneesTravailViewModel();
			InitializeComponent();
            Init();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Every failed check throws with a user message that the outer catch shows in an alert, so
        /// nothing escapes this async void method.
        /// </summary>
        private async void GestionDate(DateTime date)
        {
            CalendrierJourneeTravailDB calendrierJourneeTravail = null;
            try
            {
                // If InformationDate throws, calendrierJourneeTravail stays null and the flow
                // later ends in the "Date non valide" branch.
                try 
                {
                    calendrierJourneeTravail = journeeTravailInterimViewModel.InformationDate(date);
                }
                catch (Exception)
                {
                    // pas faire de truc
                }

                // Temporary object carrying only the date, built just for the DAO lookup below.
                JourneeTravailDB jr = new JourneeTravailDB()
                {
                    Date = date
                };

                // The check is skipped when the date equals the one already held. Input is
                // disabled and an error raised only when the date differs and
                // JourneeTravailDejaSaisie returns false.
                if (journeeTravailInterimViewModel.journeeTravail.Date != date && !Globals.serviceDao.JourneeTravailDejaSaisie(jr)) 
                {
                    journeeTravailInterimViewModel.ActiverDesactiverSaisie(false);
                    throw new Exception("Journée déjà saisie");
                }

                // The absence check runs only after the duplicate check has passed.
                if (journeeTravailInterimViewModel.EstDateJourneeAbsence(date))
                {
                    journeeTravailInterimViewModel.ActiverDesactiverSaisie(false);
                    throw new Exception("Saisie impossible vous êtiez absent ce jour toute la journée");
                }
                
                if (calendrierJourneeTravail != null)
                {
                    // Start time and entry state are reset only when no calendar day was selected
                    // yet or the calendar day changed; choosing the same day again keeps the times
                    // already entered.
                    if (journeeTravailInterimViewModel.CalendrierJourneeSelected != null)
                    {
                        if (journeeTravailInterimViewModel.CalendrierJourneeSelected.Date != date)
                        {
                            journeeTravailInterimViewModel.DefinirHoraireDebutJourneeSuiteSelectionDate(calendrierJourneeTravail);
                            journeeTravailInterimViewModel.DefinirEtatSaisieDebutJourneeSuiteSelectionDate(calendrierJourneeTravail);
                        }
                    }
                    else
                    {
                        journeeTravailInterimViewModel.DefinirHoraireDebutJourneeSuiteSelectionDate(calendrierJourneeTravail);
                        journeeTravailInterimViewModel.DefinirEtatSaisieDebutJourneeSuiteSelectionDate(calendrierJourneeTravail);
                    }

                    // Stored after the reset so the next call compares against this date.
                    journeeTravailInterimViewModel.CalendrierJourneeSelected = calendrierJourneeTravail;
                    journeeTravailInterimViewModel.journeeTravail.Date = date;

                    // Input follows Valide. On a closed day the selection and date above are
                    // already stored, input is disabled and the alert is shown.
                    journeeTravailInterimViewModel.ActiverDesactiverSaisie(calendrierJourneeTravail.Valide);
                    if (!calendrierJourneeTravail.Valide) throw new Exception("Entreprise fermée");

                    // Reached only for a valid calendar day.
                    journeeTravailInterimViewModel.GestionActivationZoneSaisieSelonDate();
                }
                else
                {
                    journeeTravailInterimViewModel.ActiverDesactiverSaisie(false);
                    throw new Exception("Date non valide");
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
            }
        }

        /// <summary>
        /// Any exception, such as a failed cast of sender or SelectedItem, is swallowed. The type
        /// is stored before the zone display and vehicle list are refreshed.
        /// </summary>
        private void TypeEmploi_Clicked(object sender, EventArgs e)
        {
            try
            {
                var picker = (Picker)sender;
                var typeEmploi = (TypeEmploiDB)picker.SelectedItem;
                journeeTravailInterimViewModel.typeEmploiSelected = typeEmploi;
                journeeTravailInterimViewModel.GestionAffichageZone();
                journeeTravailInterimViewModel.ChargerVehiculeSelonTypeEmploi();
            }
            catch (Exception) { }
        }

        private void Villes_Clicked(object sender, EventArgs e)
        {
            try 
            {
                var picker = (Picker)sender;
                var ville = (VilleDB)picker.SelectedItem;
                journeeTravailInterimViewModel.VilleSelected = ville;
            }
            catch (Exception) { }
        }

        private void Vehicule_Clicked(object sender, EventArgs e)
        {
            try
            {
                var picker = (Picker)sender;
                var Vehicule = (DossierDB)picker.SelectedItem;
                journeeTravailInterimViewModel.VehiculeSelected = Vehicule;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Nothing is saved unless the user answers "Oui". If Enregistrer throws, no sync or
        /// navigation happens. In Public mode the page stays open after syncing, and a sync failure
        /// is shown in its own alert after the local save succeeded. In other modes the page is
        /// popped through the application's main page navigation.
        /// </summary>
        private async void Sauvegarder_Clicked(object sender, EventArgs e)
        {
            bool repons = await DisplayAlert("MELRIREL", "Enregistrer", "Oui", "Non");
            if (repons)
            {
                try
                {
                    journeeTravailInterimViewModel.Enregistrer();
                    if (Globals.ModeConnexion == ENUMS.eModeConnexion.Public)
                    {
                        try
                        {
                            journeesTravailViewModel.SynchroniserUnitaire(journeeTravailInterimViewModel.journeeTravail);
                        }
                        catch (System.Exception ex)
                        {
                            await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.Navigation.PopAsync();
                    }

                }
                catch (System.Exception ex)
                {
                    await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");
                }
            }
        }

        /// <summary>
        /// GestionDate is not awaited, but its checks run synchronously up to its first await, so
        /// they finish before ChargerInfo.
        /// </summary>
        private void Init()
        {
            journeeTravailInterimViewModel = new JourneeTravailInterimViewModel(_journee);
            
            BindingContext = this.journeeTravailInterimViewModel;
            
            if (_journee.Date == DateTime.Today)
            {
                GestionDate(_journee.Date);
            }
            
            journeeTravailInterimViewModel.ChargerInfo();
            // The pickers are preselected by matching the item text, because SelectionnerElement
            // compares each item's ToString with the given label.
            if(journeeTravailInterimViewModel.typeEmploiSelected != null)
                SelectionnerElement(LstEmploi, journeeTravailInterimViewModel.typeEmploiSelected.Libelle);
            if(journeeTravailInterimViewModel.VehiculeSelected != null)
                SelectionnerElement(LstVehicule, journeeTravailInterimViewModel.VehiculeSelected.LibelleFormate);
        }

        /// <summary>
        /// Example with items A, B, C and text B: at i = 1 the match sets trouver, the loop's i++
        /// makes i = 2 before the condition stops it, so SelectedIndex becomes 1. With no match or
        /// no items the selection is left unchanged.
        /// </summary>
        private void SelectionnerElement(Picker picker, string text)
        {
            int i;
            bool trouver = false;
            if (picker.Items.Count > 0)
            {
                for (i = 0; (i < picker.Items.Count && !trouver); i++)
                {
                    if (picker.Items[i].ToString().Equals(text))
                    {
                        trouver = true;
                    }
                }

                if (trouver == true)
                {
                    picker.SelectedIndex = i - 1;
                }
            }
        }

        /// <summary>
        /// Checking sets the end of morning and the afternoon restart, then disables those fields.
        /// Unchecking re-enables them without changing the values. The total is recomputed either
        /// way.
        /// </summary>
        private void ChkRepas_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if(e.Value)journeeTravailInterimViewModel.DefinirHoraireFinMatineeRepriseApresMidi();
            journeeTravailInterimViewModel.ActiverDesactiverHoraireFinMatineeDebutAprem(!e.Value);
            journeeTravailInterimViewModel.CalculerTempsTotalTravail();
        }

        /// <summary>
        /// Keeps the morning start equal to the end of morning driving, then recomputes the driving
        /// and work totals.
        /// </summary>
        private void TimePicker_Unfocused(object sender, FocusEventArgs e)
        {
            journeeTravailInterimViewModel.HeureDebutMatin = journeeTravailInterimViewModel.HeureFinConduiteMatin;
            journeeTravailInterimViewModel.CalculerTempsTotalConduite();
            journeeTravailInterimViewModel.CalculerTempsTotalTravail();
        }

        /// <summary>
        /// The reverse of the handler above: the end of morning driving takes the morning start.
        /// </summary>
        private void TimePicker_Unfocused_1(object sender, FocusEventArgs e)
        {
            journeeTravailInterimViewModel.HeureFinConduiteMatin = journeeTravailInterimViewModel.HeureDebutMatin;
            journeeTravailInterimViewModel.CalculerTempsTotalConduite();
            journeeTravailInterimViewModel.CalculerTempsTotalTravail();
        }

        /// <summary>
        /// Keeps the evening driving start equal to the end of afternoon, recomputes the totals and
        /// refreshes the site meal field's visibility.
        /// </summary>
        private void TimePicker_Unfocused_2(object sender, FocusEventArgs e)
        {
            journeeTravailInterimViewModel.HeureDebutConduiteSoir = journeeTravailInterimViewModel.HeureFinAprem;
            journeeTravailInterimViewModel.CalculerTempsTotalTravail();
            journeeTravailInterimViewModel.CalculerTempsTotalConduite();
            journeeTravailInterimViewModel.AfficherMasquerRepasChantier();
        }

        /// <summary>
        /// The reverse of the handler above: the end of afternoon takes the evening driving start.
        /// </summary>
        private void TimePicker_Unfocused_3(object sender, FocusEventArgs e)
        {
            journeeTravailInterimViewModel.HeureFinAprem = journeeTravailInterimViewModel.HeureDebutConduiteSoir;
            journeeTravailInterimViewModel.CalculerTempsTotalConduite();
            journeeTravailInterimViewModel.CalculerTempsTotalTravail();
            journeeTravailInterimViewModel.AfficherMasquerRepasChantier();
        }

        /// <summary>
        /// These two time fields only affect the driving total.
        /// </summary>
        private void TimePicker_Unfocused_4(object sender, FocusEventArgs e)
        {
            journeeTravailInterimViewModel.CalculerTempsTotalConduite();
        }

        private void TimePicker_Unfocused_5(object sender, FocusEventArgs e)
        {
            journeeTravailInterimViewModel.CalculerTempsTotalConduite();
        }

        /// <summary>
        /// The popup gets the same view model instance, so the city chosen there is stored where
        /// this page reads it.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await Navigation.PushPopupAsync(new RechercherVille(this.journeeTravailInterimViewModel));
        }

        /// <summary>
        /// These two time fields only affect the work total.
        /// </summary>
        private void TimePicker_Unfocused_6(object sender, FocusEventArgs e)
        {
            journeeTravailInterimViewModel.CalculerTempsTotalTravail();
        }

        private void TimePicker_Unfocused_7(object sender, FocusEventArgs e)
        {
            journeeTravailInterimViewModel.CalculerTempsTotalTravail();
        }

        /// <summary>
        /// Both totals are recomputed, driving first.
        /// </summary>
        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            journeeTravailInterimViewModel.CalculerTempsTotalConduite();
            journeeTravailInterimViewModel.CalculerTempsTotalTravail();
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            journeeTravailInterimViewModel.CalculerTempsTotalConduite();
            journeeTravailInterimViewModel.CalculerTempsTotalTravail();
        }

        /// <summary>
        /// Same logic as ChkRepas_CheckedChanged, driven by a switch instead of a checkbox.
        /// </summary>
        private void Switch_Toggled_1(object sender, ToggledEventArgs e)
        {
            if (e.Value) journeeTravailInterimViewModel.DefinirHoraireFinMatineeRepriseApresMidi();
            journeeTravailInterimViewModel.ActiverDesactiverHoraireFinMatineeDebutAprem(!e.Value);
            journeeTravailInterimViewModel.CalculerTempsTotalTravail();
        }

        /// <summary>
        /// GestionDate reports its own errors through alerts, so this catch only covers reading the
        /// new date and starting the call.
        /// </summary>
        private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                DateTime date = e.NewDate;
                GestionDate(date);
            }
            catch (Exception) { }
        }
    }
}
