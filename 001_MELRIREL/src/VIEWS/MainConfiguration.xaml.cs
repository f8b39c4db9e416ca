/*
 * Code-behind for a Xamarin.Forms page that binds a view model, opens InformationPortable on one
 * button, and on another confirms, calls CreerBdd, reloads configuration in the background and
 * reports the outcome in an alert.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MainConfiguration : ContentPage
  {
    MELRIREL.VIEWSMODELS.MainConfigurationViewModel mainConfigurationView;

    public MainConfiguration()
    {
      InitializeComponent();
    }

    protected override void OnAppearing()
    {
      // A new view model is built each time the page appears, so returning from a pushed page
      // rebinds fresh state.
      mainConfigurationView = new VIEWSMODELS.MainConfigurationViewModel();
      BindingContext = mainConfigurationView;
      base.OnAppearing();
    }

    private void Inscrire_Clicked(object sender, EventArgs e)
    {
      Navigation.PushAsync(new InformationPortable());
    }
    private async void CreerBdd_Clicked(object sender, EventArgs e)
    {
      try
      {
        var answer = await DisplayAlert("MELRIREL", "Supprimer? Les données non-synchronisées seront perdues.", "Oui", "Non");
        if (answer)
        {
          mainConfigurationView.CreerBdd();
          await ChargerConfigurationAsync();
          await DisplayAlert("MELRIREL", "Traitement terminé", "OK");
        }
      }
      catch(Exception ex)
      {
        await DisplayAlert("MELRIREL", "Erreur: " + ex.Message, "OK");

      }

    }
    private async Task ChargerConfigurationAsync()
    {
      // Task.Run keeps ChargerConfiguration off the UI thread, and any exception surfaces through
      // the await into the caller's catch.
      await Task.Run(() => mainConfigurationView.ChargerConfiguration());
    }
  }
}
