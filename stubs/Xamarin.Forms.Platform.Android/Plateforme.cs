// Stand-in for the Android platform of Xamarin.Forms: it stands for the screen. It shows the page
// that becomes current (it appears, the one it covers disappears), and it answers the alerts.
// There is no renderer: nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class Alerte
    {
        public string Titre { get; set; }
        public string Message { get; set; }
    }

    public static class Plateforme
    {
        static readonly object abonne = new object();
        static Application application;

        // The buttons the user will tap, in order; with none queued, an alert is accepted.
        public static ConcurrentQueue<string> Reponses { get; } = new ConcurrentQueue<string>();

        // The alerts shown since the app was loaded.
        public static ConcurrentQueue<Alerte> Alertes { get; private set; } = new ConcurrentQueue<Alerte>();

        // The page shown, once it has appeared.
        public static Page PageAffichee { get; private set; }

        internal static void Charger(Application app)
        {
            ServicesPlateforme.ArreterMinuteurs();
            Alertes = new ConcurrentQueue<Alerte>();
            PageAffichee = null;
            application = app;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(abonne, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(abonne, Page.AlertSignalName, Repondre);
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Suivre(app.MainPage);
            };
            app.ModalPushed += (s, e) => Rafraichir();
            app.ModalPopped += (s, e) => Rafraichir();
            Suivre(app.MainPage);
        }

        static void Suivre(Page page)
        {
            if (page is NavigationPage navigation)
                navigation.PropertyChanged += PageChangee;
            Rafraichir();
        }

        static void PageChangee(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NavigationPage.CurrentPage))
                Rafraichir();
        }

        // Shown after the navigation in progress has ended, as a device does.
        static void Rafraichir()
        {
            Application app = application;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (app != application || app.MainPage == null)
                    return;
                Page page = app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
                page.IsPlatformEnabled = true;
                while (page is NavigationPage navigation && navigation.CurrentPage != null)
                {
                    page = navigation.CurrentPage;
                    page.IsPlatformEnabled = true;
                }
                if (page == PageAffichee)
                    return;
                PageAffichee?.SendDisappearing();
                Console.WriteLine("[Écran] " + page.GetType().Name + " " + page.Title);
                page.SendAppearing();
                PageAffichee = page;
            });
        }

        static void Repondre(Page page, AlertArguments alerte)
        {
            if (!Reponses.TryDequeue(out string reponse))
                reponse = alerte.Accept ?? alerte.Cancel;
            Alertes.Enqueue(new Alerte { Titre = alerte.Title, Message = alerte.Message });
            Console.WriteLine("[Alerte] " + alerte.Title + " | " + alerte.Message + " | [" + alerte.Accept + "] [" + alerte.Cancel + "] -> " + reponse);
            bool accepte = alerte.Accept != null && reponse == alerte.Accept;
            Device.BeginInvokeOnMainThread(() => alerte.SetResult(accepte));
        }
    }

    // The Android activity that hosts the app.
    public class FormsAppCompatActivity
    {
        protected virtual void OnCreate()
        {
        }

        // Creates the activity on the main thread, as Android does.
        public void Creer()
        {
            FilPrincipal.Instance.Executer(OnCreate).Wait();
        }

        protected void LoadApplication(Application application)
        {
            Plateforme.Charger(application);
            application.SendStart();
        }
    }
}
