using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using MELRIREL.BACKGROUNDSERVICE;
using MELRIREL.Droid;
using MELRIREL.Serveur;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using Microsoft.AspNetCore.Builder;
using Plugin.Media;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELRIREL.Tests
{
    /// <summary>
    /// The app started as its start program does (MainActivity: Forms.Init, new App(),
    /// LoadApplication) in a fresh data folder, against the server stand-in on a free loopback
    /// port, and driven as a user would: entries filled, buttons tapped, alerts answered.
    /// </summary>
    public sealed class Appli : IAsyncDisposable
    {
        static readonly TimeSpan Delai = TimeSpan.FromSeconds(20);

        readonly HashSet<Alerte> alertesVues = new HashSet<Alerte>();
        string dossier;

        public WebApplication Serveur { get; private set; }
        public DonneesServeur Donnees { get; private set; }
        public string UrlServeur { get; private set; }
        public string IdPortable { get; private set; }
        public SQLiteConnection Base { get; private set; }

        /// <summary>
        /// compte: the IdPortable of an account of the server's data file; the phone is then
        /// installed in Perso mode and registered as that account, and the app is ready when the
        /// first pass of its background services has ended. Without it, the app starts for the
        /// first time, and the reponses answer its alerts (the first-launch question first).
        /// </summary>
        public static async Task<Appli> Demarrer(string compte = null, params string[] reponses)
        {
            Appli appli = new Appli();
            await appli.Preparer(compte ?? "portable-test-" + Guid.NewGuid().ToString("N").Substring(0, 8), compte != null);
            appli.Repondre(reponses);
            await appli.Lancer(compte != null);
            return appli;
        }

        /// <summary>
        /// The server, the data folder and the device's settings, before the app starts.
        /// </summary>
        public async Task Preparer(string idPortable, bool inscrit)
        {
            IdPortable = idPortable;
            Serveur = ServeurSociete.Creer(0);
            await Serveur.StartAsync();
            Donnees = Serveur.Services.GetService(typeof(DonneesServeur)) as DonneesServeur;
            UrlServeur = Serveur.Urls.First();
            HttpClient.DefaultProxy = new WebProxy(UrlServeur);

            dossier = Path.Combine(Path.GetTempPath(), "melrirel-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dossier);
            Environment.SetEnvironmentVariable("MELRIREL_ID_PORTABLE", idPortable);

            // What a new process of the app starts with.
            Globals.IdTablette = null;
            Globals.ModeConnexion = ENUMS.eModeConnexion.Public;
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            FilePicker.Choix.Clear();
            ((MediaImplementation)CrossMedia.Current).ProchainePriseAnnulee = false;
            Plateforme.Reponses.Clear();
            NavigationExtension.PopupStack.Clear();

            Base = new SQLiteConnection(Path.Combine(dossier, Globals.NomDataBase));
            if (inscrit)
            {
                JsonObject compte = Donnees.Comptes[idPortable];
                Base.CreateTable<ModeDB>();
                Base.Insert(new ModeDB { Mode = 1 });
                Base.CreateTable<InscriptionPortableDB>();
                Base.Insert(new InscriptionPortableDB
                {
                    IdPortable = idPortable,
                    NomUser = (string)compte["NomProprio"],
                    PrenomUser = (string)compte["PrenomProprio"],
                    TelephoneUser = (string)compte["TelProprio"],
                    MotPassePortable = (string)compte["MotPassePortable"],
                    Email = (string)compte["Email"],
                    EstInscrit = true,
                    DateInscription = DateTime.Now,
                    Ctyp = (string)compte["Ctyp"],
                    EstForfaitJour = (bool)compte["EstForfaitJour"],
                    EstAutorise = (bool)compte["EstAutorise"],
                    DateEmbauche = DateTime.Parse((string)compte["DateEmbauche"]),
                    Fonction = (string)compte["Fonction"],
                    TempsPauseDejeuner = (int)compte["TempsPauseDejeuner"]
                });
            }
        }

        /// <summary>
        /// Starts the app as MainActivity does; waits for the page after the splash screen, and for a
        /// registered phone, for the first pass of the background services (configuration, days,
        /// absence requests; authorisation).
        /// </summary>
        public async Task Lancer(bool inscrit)
        {
            new MainActivity().Creer();
            await Attendre(() => Plateforme.PageAffichee != null && !(Plateforme.PageAffichee is VIEWS.SplashScreen), "la fin de l'écran de démarrage");
            if (inscrit)
            {
                await Requete("GET /DemandeAbsence");
                await Requete("GET /Mobile?mode=0");
                // The app stores what the last answers hold.
                await Task.Delay(500);
            }
        }

        /// <summary>
        /// The rows of a table of the app's database, 0 while the app has not created it.
        /// </summary>
        public int Compter<T>() where T : new()
        {
            try
            {
                return Base.Table<T>().Count();
            }
            catch (SQLiteException)
            {
                return 0;
            }
        }

        public async ValueTask DisposeAsync()
        {
            BackgroundService.Stop();
            BackgroundServiceAuthorisation.Stop();
            Base?.Dispose();
            if (Serveur != null)
                await Serveur.DisposeAsync();
            Assert.Empty(FilPrincipal.Instance.Erreurs);
        }

        public Page PageAffichee => Plateforme.PageAffichee;

        public PopupPage Popup => NavigationExtension.PopupStack.LastOrDefault();

        public void Repondre(params string[] boutons)
        {
            foreach (string bouton in boutons)
                Plateforme.Reponses.Enqueue(bouton);
        }

        public Task SurFil(Action action) => FilPrincipal.Instance.Executer(action);

        public Task<T> SurFil<T>(Func<T> fonction) => FilPrincipal.Instance.Executer(fonction);

        public static async Task Attendre(Func<bool> condition, string quoi)
        {
            Stopwatch chrono = Stopwatch.StartNew();
            while (!condition())
            {
                if (chrono.Elapsed > Delai)
                    throw new TimeoutException("Attendu en vain: " + quoi);
                await Task.Delay(50);
            }
        }

        public async Task<T> Page<T>() where T : Page
        {
            await Attendre(() => PageAffichee is T, typeof(T).Name);
            return (T)PageAffichee;
        }

        public async Task<T> AttendrePopup<T>() where T : PopupPage
        {
            await Attendre(() => Popup is T, typeof(T).Name);
            return (T)Popup;
        }

        /// <summary>
        /// The next alert not yet seen whose message holds the text; it was answered as queued.
        /// </summary>
        public async Task<Alerte> Alerte(string texte)
        {
            Alerte alerte = null;
            await Attendre(() => (alerte = Plateforme.Alertes.FirstOrDefault(a => !alertesVues.Contains(a) && (a.Message ?? string.Empty).Contains(texte))) != null, "l'alerte " + texte);
            alertesVues.Add(alerte);
            return alerte;
        }

        /// <summary>
        /// Waits until the server has answered a request whose line starts with the text (e.g.
        /// "POST /Panne"), and returns how many did.
        /// </summary>
        public async Task<int> Requete(string debut)
        {
            await Attendre(() => Requetes(debut) > 0, debut);
            return Requetes(debut);
        }

        public int Requetes(string debut)
        {
            lock (Donnees.Verrou)
                return Donnees.Requetes.Count(r => r.StartsWith(debut));
        }

        /// <summary>
        /// An element of the shown page or popup, by its x:Name or by its text.
        /// </summary>
        public T Element<T>(string nomOuTexte) where T : Element
        {
            Element racine = (Element)Popup ?? PageAffichee;
            T element = racine.FindByName<T>(nomOuTexte);
            if (element == null && racine is Page page)
                element = page.ToolbarItems.OfType<T>().FirstOrDefault(t => (t as MenuItem).Text == nomOuTexte);
            element = element ?? racine.Descendants().OfType<T>().FirstOrDefault(e => Texte(e) == nomOuTexte);
            Assert.True(element != null, "Élément introuvable: " + nomOuTexte);
            return element;
        }

        static string Texte(Element element)
        {
            switch (element)
            {
                case Button bouton: return bouton.Text;
                case Label libelle: return libelle.Text;
                case MenuItem menu: return menu.Text;
                default: return null;
            }
        }

        public Task Saisir(string nom, string texte) => SurFil(() => Element<InputView>(nom).Text = texte);

        /// <summary>
        /// Taps a button, an image button, a toolbar item or a view with a tap gesture.
        /// </summary>
        public Task Taper(string nomOuTexte) => Taper(Element<Element>(nomOuTexte));

        public Task Taper(Element element) => SurFil(() =>
        {
            switch (element)
            {
                case Button bouton: bouton.SendClicked(); break;
                case ImageButton image: image.SendClicked(); break;
                case MenuItem menu: ((IMenuItemController)menu).Activate(); break;
                case View vue: vue.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(vue); break;
            }
        });

        /// <summary>
        /// The menu's tile with that number (its CommandParameter).
        /// </summary>
        public ImageButton Tuile(int numero) => PageAffichee.Descendants().OfType<ImageButton>().Single(b => (string)b.CommandParameter == numero.ToString());

        public Task TaperTuile(int numero) => Taper(Tuile(numero));

        /// <summary>
        /// Taps the row of a list that shows the item.
        /// </summary>
        public Task TaperLigne(ListView liste, object item) => SurFil(() =>
            liste.NotifyRowTapped(liste.ItemsSource.Cast<object>().ToList().IndexOf(item), null));

        /// <summary>
        /// Long-presses the row of a list that shows the item, then taps its context action.
        /// </summary>
        public Task Menu(ListView liste, object item, string action) => SurFil(() =>
        {
            Cell cellule = (Cell)liste.ItemTemplate.CreateContent();
            cellule.Parent = liste;
            cellule.BindingContext = item;
            ((IMenuItemController)cellule.ContextActions.First(m => m.Text == action)).Activate();
        });

        /// <summary>
        /// Pulls a list down to refresh it.
        /// </summary>
        public Task Rafraichir(ListView liste) => SurFil(() => liste.BeginRefresh());
    }
}
