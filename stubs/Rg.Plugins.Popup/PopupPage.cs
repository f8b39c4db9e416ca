// Stand-in for Rg.Plugins.Popup, which no registry serves here: only the members the app calls.
// One popup stack for the whole app; a popup is shown over the main page.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static List<PopupPage> PopupStack { get; } = new List<PopupPage>();

        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
        {
            // Parented to the main page, its resources and alerts work as on a shown page.
            page.Parent = Application.Current.MainPage;
            PopupStack.Add(page);
            page.IsPlatformEnabled = true;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            if (PopupStack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            PopupPage page = PopupStack[PopupStack.Count - 1];
            PopupStack.RemoveAt(PopupStack.Count - 1);
            page.SendDisappearing();
            return Task.CompletedTask;
        }

        public static async Task PopAllPopupAsync(this INavigation navigation, bool animate = true)
        {
            while (PopupStack.Count > 0)
                await navigation.PopPopupAsync(animate);
        }
    }
}
