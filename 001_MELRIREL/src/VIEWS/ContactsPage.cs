/*
 * Shows a list of social contact records bound to a ContactsViewModel. From the list the user can
 * synchronise every record, synchronise or delete a single record from its context menu, or tap a
 * record to open it in ContactSocialPage. Each action asks for confirmation first, then calls the
 * view model, then runs Init, which builds a fresh view model and rebinds the page so the list
 * reloads. OnAppearing also runs Init, so coming back from the detail page reloads the list too,
 * and any exception in the action handlers is shown in an alert.
 */
using MELRIREL.ENTITE;
using MELRIREL.VIEWSMODELS;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MELRIREL.VIEWS
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ContactsPage : ContentPage
  {
    /// <summary>
    /// Assigned only by Init, so it stays null until the page first appears and is replaced on
    /// every reload.
    /// </summary>
    private ContactsViewModel ContactsSocialViewModel;
    public ContactsPage ()
    {
      InitializeComponent ();
    }
    
    protected override void OnAppearing()
    {
      // Runs before base.OnAppearing on every appearance, not just the first, so the binding
      // always holds newly loaded data.
      Init();
      base.OnAppearing();
    }

    private void Init()
    {
      ContactsSocialViewModel = new ContactsViewModel();
      BindingContext = ContactsSocialViewModel;
    }

    private async void Synchroniser_Clicked(object sender, System.EventArgs e)
    {
      try
      {
        var reponse = await DisplayAlert("MELRIREL", "Synchroniser le(s) message(s)", "Oui", "Non");
        if(reponse)
        {
          ContactsSocialViewModel.Synchroniser();
          // Replacing the view model after the call is how the list picks up the changed records.
          Init();
        }
      }
      catch (System.Exception ex)
      {
        await DisplayAlert("MELRIREL", ex.Message, "Ok");
      }
    }

    private async void Supprimer_Clicked(object sender, System.EventArgs e)
    {
      try
      {
        MenuItem menuItem = (MenuItem)sender;
        // A parameter that is not a ContactSocialDB becomes null here and is passed to Supprimer
        // as is.
        var contact = menuItem.CommandParameter as ContactSocialDB;
        var reponse = await DisplayAlert("MELRIREL", "Supprimer le message", "Oui", "Non");
        if(reponse)
        {
          ContactsSocialViewModel.Supprimer(contact);
          Init();
        }
      }
      catch (System.Exception ex)
      {
        await DisplayAlert("MELRIREL", ex.Message, "Ok");
      }
    }

    private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
      // A direct cast, outside any try block, so an item of another type throws here.
      var contact = (MELRIREL.ENTITE.ContactSocialDB)e.Item;
      Navigation.PushAsync(new ContactSocialPage(contact));
    }

    private async void SynchroniserItem_Clicked(object sender, System.EventArgs e)
    {
      try
      {
        MenuItem menuItem = (MenuItem)sender;
        var contact = menuItem.CommandParameter as ContactSocialDB;
        var reponse = await DisplayAlert("MELRIREL", "Synchroniser le message", "Oui", "Non");
        if(reponse)
        {
          ContactsSocialViewModel.SynchroniserItem(contact);
          Init();
        }
      }
      catch (System.Exception ex)
      {
        await DisplayAlert("MELRIREL", ex.Message, "Ok");
      }
    }
  }
}
