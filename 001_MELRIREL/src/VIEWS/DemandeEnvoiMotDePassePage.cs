/*
 * Popup page that asks the user to confirm sending a password request, then hands the request to
 * DemandeEnvoiMotDePasseViewModel.EnvoiDemande. On success it confirms and closes every open
 * popup.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using MELRIREL.VIEWSMODELS;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class DemandeEnvoiMotDePassePage: PopupPage
  {
    DemandeEnvoiMotDePasseViewModel viewModel;

    public DemandeEnvoiMotDePassePage()
    {
      viewModel = new DemandeEnvoiMotDePasseViewModel();
      InitializeComponent();
      BindingContext = viewModel;
    }

    async void Button_Clicked(object sender, System.EventArgs e)
    {
      try
			{
				var response = await DisplayAlert("MELRIREL", "Envoyer la demande de mot passe", "Oui", "Non");
				if (response)
				{
					// If EnvoiDemande throws, the success alert and the popup closing are both
					// skipped, and the popup stays open showing the message prefixed with "Erreur
					// ".
					viewModel.EnvoiDemande();
					await DisplayAlert("MELRIREL", "Demande prise en compte", "OK");
					await this.Navigation.PopAllPopupAsync();
				}
			}
			catch (System.Exception ex)
			{
				await DisplayAlert("MELRIREL", "Erreur " + ex.Message, "OK");
			}
    }
  }
}
