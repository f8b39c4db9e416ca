/*
 * A popup page looks up a phone's record through a web service, by this device's id, by phone
 * number plus password, or by pseudonym, and registers the record on the device. Each event
 * handler builds a search mode and a value, then calls Rechercher. Rechercher queries
 * InfoPortableViewModel and compares the result with the record already stored in Globals. It may
 * push an update through Globals.serviceSynchro, then registers the record, reloads the parent
 * InformationPortable page and closes the popup. The handlers read the password and the typed
 * number from one shared view model, which the page binds as its context.
 */
using System;
using MELRIREL.ENTITE;
using MELRIREL.ENUMS;
using MELRIREL.UTILS;
using MELRIREL.VIEWSMODELS;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecuperationPortable : PopupPage
    {
        /// <summary>
        /// Parent page given by the caller; after a successful registration Rechercher calls its
        /// ChargerInfoPortable, so it reloads before this popup closes.
        /// </summary>
        InformationPortable informationPortable;

        private RecuperationPortableViewModel recuperationPortableViewModel;
        public RecuperationPortable(InformationPortable informationPortable)
        {
            recuperationPortableViewModel = new RecuperationPortableViewModel();
            this.informationPortable = informationPortable;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The handlers read MotDePasse and Valeur from this same instance, so the bound
            // entries must target this view model.
            BindingContext = recuperationPortableViewModel;
            base.OnAppearing();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
        }

        private void RechercherParIdPortable(object sender, EventArgs e)
        {
            // Searches by this device's id from Globals and ignores any typed text.
            Rechercher(Recherche.Id, Globals.IdTablette);
        }

        async private void RechercherParNumeroTelephone(object sender, EventArgs e)
        {
            string Valeur = string.Empty;
            SearchBar searchBar = (SearchBar)sender;
            // An empty number or an empty password stops the search with an alert, before any
            // lookup.
            if (searchBar.Text.Length == 0)
            {
                await DisplayAlert("MELRIREL", "Saisir un numéro de téléphone", "Ok");
                return;
            }
            if (recuperationPortableViewModel.MotDePasse.Length == 0)
            {
                await DisplayAlert("MELRIREL", "Saisir le mot de passe", "Ok");
                return;
            }
            // The query value joins the typed number, the fixed literal "972971972" and the
            // password. Button_Clicked_1 builds the same form, so both handlers must stay in step.
            Valeur = searchBar.Text +  "972971972" + recuperationPortableViewModel.MotDePasse;
            Rechercher(Recherche.Telephone,Valeur);
        }

        private void RechercherParPseudo(object sender, EventArgs e)
        {
            SearchBar searchBar = (SearchBar)sender;
            Rechercher(Recherche.Pseudo, searchBar.Text);
        }

        /// <summary>
        /// This is async void and its callers don't await it. Its failures are caught here and
        /// shown as alerts. The mode goes to the web service cast to int. A null or blank value
        /// shows the enter-a-number alert, and a null result shows the not-found alert.
        /// </summary>
        async private void Rechercher(Recherche mode, string valeur)
        {
            InfoPortableViewModel infoPortableView = new InfoPortableViewModel();
            UpdateInformationPortable updateInformationPortable = new UpdateInformationPortable();
            try
            {
                if (!String.IsNullOrEmpty(valeur) && valeur.Trim().Length > 0)
                {
                    InfoPortable info = infoPortableView.InformationPortableWS((int)mode, valeur);

                    if (info != null)
                    {
                        // The flow splits on whether a record is already stored locally.
                        InfoPortable infoOld = Globals.GetInfoPortable();
                        if (infoOld != null)
                        {
                            // A sync update is sent only when the returned id differs from the
                            // stored one. If the update fails, an alert is shown and registration
                            // still goes ahead.
                            if (!info.IdPortable.Equals(infoOld.IdPortable))
                            {
                                updateInformationPortable = new UpdateInformationPortable();
                                updateInformationPortable.Ancien = info;
                                updateInformationPortable.Nouveau = infoOld;
                                try
                                {
                                    Globals.serviceSynchro.UpdatePortable(updateInformationPortable);
                                }
                                catch (Exception)
                                {
                                    await DisplayAlert("MELRIREL", "Erreur lors mise à jours informations lors synchro", "OK");
                                }
                            }
                            infoPortableView.infoPortable = info;
                            infoPortableView.InscriptionPortable(true);
                            informationPortable.ChargerInfoPortable();
                            await Navigation.PopPopupAsync(true);

                        }
                        else
                        {
                            // With no stored record, a server id that differs from this device's
                            // id triggers an update. Its new record copies the server's fields but
                            // takes Globals.IdTablette as its id.
                            if (!info.IdPortable.Equals(Globals.IdTablette))
                            {
                                updateInformationPortable = new UpdateInformationPortable();
                                updateInformationPortable.Ancien = info;
                                var infoN = new InfoPortable
                                { IdPortable = Globals.IdTablette, NomProprio = info.NomProprio, PrenomProprio = info.PrenomProprio, MotPassePortable = info.MotPassePortable, Email = info.Email, TelProprio = info.TelProprio, Ctyp = info.Ctyp, EstAutorise = info.EstAutorise, Fonction = info.Fonction };
                                updateInformationPortable.Nouveau = infoN;
                                try
                                {
                                    Globals.serviceSynchro.UpdatePortable(updateInformationPortable);
                                }
                                catch (Exception)
                                {
                                    await DisplayAlert("MELRIREL", "Erreur lors mise à jours informations lors synchro", "OK");
                                }
                          }

                            // In this branch the record is always rebound to this device's id
                            // before registration. Only this branch starts the background
                            // authorisation service.
                            info.IdPortable = Globals.IdTablette;
                            infoPortableView.infoPortable = info;
                            infoPortableView.InscriptionPortable(true);
                            informationPortable.ChargerInfoPortable();
                            BACKGROUNDSERVICE.BackgroundServiceAuthorisation.Start();
                            await Navigation.PopPopupAsync(true);
                        }


                    }
                    else
                        await DisplayAlert("MELRIREL", "Portable non présent dans Sollo", "OK");
                }
                else
                    await DisplayAlert("MELRIREL", "Veuillez saisir un numéro de portable", "OK");
            }
            catch (Exception)
            {
                await DisplayAlert("MELRIREL", "Erreur lors recherche", "OK");
            }
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            // An empty Valeur is passed as null, so Rechercher shows the enter-a-number alert.
            // Unlike the search bar handler, this one does not check for an empty password.
            Rechercher(Recherche.Telephone, string.IsNullOrEmpty(recuperationPortableViewModel.Valeur) ? null : recuperationPortableViewModel.Valeur + "972971972" + recuperationPortableViewModel.MotDePasse);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Opens the password-request popup without awaiting it.
            Navigation.PushPopupAsync(new DemandeEnvoiMotDePassePage(), true);
        }
    }

}
