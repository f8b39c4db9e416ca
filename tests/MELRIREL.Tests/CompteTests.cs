/*
 * Drives the app end to end through the Appli harness to cover login, account screens, the menu,
 * the settings and the authorisation background loop. Each test gets its own server instance and
 * data folder, acts through taps and entries on the UI thread, then checks the requests the server
 * recorded, its account and mail data, and the rows of the app's SQLite database. Tests start
 * either a registered phone with Appli.Demarrer, a Public-mode tablet with DemarrerTablette, or
 * call Preparer and Lancer separately so server data or local tables can be changed in between.
 * Alert answers must be queued with Repondre before the tap that raises the alert.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using MELRIREL.BACKGROUNDSERVICE;
using MELRIREL.Droid;
using MELRIREL.TABLES;
using MELRIREL.VIEWS;
using Xamarin.Forms;
using Xunit;

namespace MELRIREL.Tests
{
    /// <summary>
    /// Account, login and menu: login on a shared tablet, forgotten password, "Mon
    /// compte", account recovery, the menu, the settings and the background authorisation.
    /// </summary>
    public class CompteTests
    {
        [Fact]
        public async Task SeConnecter_SurTablette_StockeLeCompteChargeLesDonneesEtAfficheLeMenu()
        {
            // ModeDB holds 0 here, so the app opens on the login page instead of the menu.
            await using Appli appli = await DemarrerTablette();

            // The first two attempts fail in different ways: the first with an unknown user, the
            // second with an account the server does not authorise. Each raises its own alert and
            // leaves the login page in place.
            await SeConnecter(appli, "0600000000", "Inconnu1");
            await appli.Alerte("Utilisateur non-trouvé");
            await SeConnecter(appli, "0634567890", "Orage3141");
            await appli.Alerte("Vous n'êtes pas autorisés à utiliser l'application");
            Assert.IsType<ConnexionPage>(appli.PageAffichee);

            await SeConnecter(appli, "0612345678", "Soleil2024");

            await appli.Page<MainPage>();
            Assert.Equal("Bienvenue Julien", await appli.SurFil(() => appli.PageAffichee.Title));
            string connexion;
            // The request list is read under Donnees.Verrou, as Appli.Requetes does, because the
            // server adds to it while handling requests.
            lock (appli.Donnees.Verrou)
                connexion = appli.Donnees.Requetes.Last(r => r.StartsWith("GET /Mobile?mode=3&valeur="));
            // The login sends its credentials as one URL-escaped Base64 value. Unescaping and
            // decoding it as UTF-8 must give exactly the concatenation the assertion expects.
            string valeur = Uri.UnescapeDataString(connexion.Substring("GET /Mobile?mode=3&valeur=".Length));
            Assert.Equal("0612345678972971972Soleil2024", Encoding.UTF8.GetString(Convert.FromBase64String(valeur)));
            InscriptionPortableDB compte = appli.Base.Table<InscriptionPortableDB>().Single();
            // The stored registration carries the server account's id, not the "tablette-test" id
            // that Preparer gave the device.
            Assert.Equal(("TEL-0001", "Martin", true, true), (compte.IdPortable, compte.NomUser, compte.EstInscrit, compte.EstAutorise));
            // After login the reference data is stored locally: 8 town rows, one journey request
            // for the logged-in id, and 2 absence rows.
            Assert.Equal(8, appli.Compter<VilleDB>());
            // The server's list of links read by this phone: link 1.
            Assert.Equal(new[] { 1 }, appli.Base.Table<LienDB>().ToList().Where(l => l.EstLu && l.Synchronise).Select(l => l.Id));
            Assert.Equal(1, appli.Requetes("GET /Journee?idPortable=TEL-0001"));
            Assert.Equal(2, appli.Compter<AbscenceDB>());
        }

        [Fact]
        public async Task MotDePasseOublie_EnvoieLaDemandeAuServeur()
        {
            await using Appli appli = await DemarrerTablette();
            await appli.Taper("Mot de passe oublié");
            await appli.AttendrePopup<DemandeEnvoiMotDePassePage>();

            // An empty address and an unknown address are each refused with an alert while the
            // popup stays open. Only the known address reaches the confirmation, answered by the
            // "Oui" queued just before the last tap.
            await appli.Taper("Envoyer");
            await appli.Alerte("Saisir une adresse email");
            await Remplir(appli, "Saisir votre email", "personne@melrirel.example");
            await appli.Taper("Envoyer");
            await appli.Alerte("Adresse email inconnue");
            Assert.IsType<DemandeEnvoiMotDePassePage>(appli.Popup);

            await Remplir(appli, "Saisir votre email", "julien.martin@melrirel.example");
            appli.Repondre("Oui");
            await appli.Taper("Envoyer");

            await appli.Alerte("Demande prise en compte");
            // On success the popup closes and the server records exactly one mail, addressed to
            // the entered email.
            await Appli.Attendre(() => appli.Popup == null, "la fermeture de la fenêtre");
            lock (appli.Donnees.Verrou)
                Assert.Equal("julien.martin@melrirel.example", appli.Donnees.Mails.Single().Destinataire);
            Assert.IsType<ConnexionPage>(appli.PageAffichee);
        }

        [Fact]
        public async Task MonCompte_SauvegardeLeCompteEnvoyeAuServeurPuisRevientAuMenu()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            await OuvrirMonCompte(appli);
            Assert.NotNull(await appli.SurFil(() => appli.Element<Label>("TEL-0001")));

            // With the email cleared, the save is refused locally. No POST /Mobile reaches the
            // server.
            await Remplir(appli, "Email", "");
            await TaperImage(appli, "save.png");
            await appli.Alerte("Saisir l'adresse email");
            Assert.Equal(0, appli.Requetes("POST /Mobile"));

            await Remplir(appli, "Email", "j.martin@melrirel.example");
            // With rb1 checked, the saved account's Ctyp becomes "Interim", both on the server and
            // in the local table.
            await appli.SurFil(() => appli.Element<RadioButton>("rb1").IsChecked = true);
            appli.Repondre("Oui");
            await TaperImage(appli, "save.png");

            await appli.Alerte("Sauvegarde effectuée");
            await appli.Page<MainPage>();
            // Exactly one POST, because the refused attempt sent nothing.
            Assert.Equal(1, appli.Requetes("POST /Mobile"));
            lock (appli.Donnees.Verrou)
            {
                var envoye = appli.Donnees.Comptes["TEL-0001"];
                Assert.Equal(("j.martin@melrirel.example", "Interim"), ((string)envoye["Email"], (string)envoye["Ctyp"]));
            }
            InscriptionPortableDB compte = appli.Base.Table<InscriptionPortableDB>().Single();
            Assert.Equal(("j.martin@melrirel.example", "Interim", true, true), (compte.Email, compte.Ctyp, compte.EstInscrit, compte.EstAutorise));
        }

        [Fact]
        public async Task RecupererMonCompte_DeplaceLeCompteSurCePortable()
        {
            // The phone starts unregistered. The queued "Oui" answers the first-launch question.
            await using Appli appli = await Appli.Demarrer(null, "Oui");
            await OuvrirMonCompte(appli);
            await TaperImage(appli, "download.png");
            await appli.AttendrePopup<RecuperationPortable>();

            await Remplir(appli, "Téléphone", "0612345678");
            await Remplir(appli, "Mot de passe", "Faux0000");
            await appli.Taper("CHERCHER");
            // A wrong password gets the not-found alert and leaves the recovery popup open for
            // another try.
            await appli.Alerte("Portable non présent dans Sollo");

            await Remplir(appli, "Mot de passe", "Soleil2024");
            await appli.Taper("CHERCHER");

            await Appli.Attendre(() => appli.Popup == null, "la fermeture de la fenêtre");
            // The search request carries the phone number and password as readable text in its
            // query, unlike the Base64 value used at login.
            Assert.Equal(1, appli.Requetes("GET /Mobile?mode=2&valeur=0612345678972971972Soleil2024"));
            Assert.Equal(1, appli.Requetes("PUT /Mobile"));
            lock (appli.Donnees.Verrou)
            {
                // After the PUT the found account no longer exists under TEL-0001. It is kept
                // under this phone's generated IdPortable, which is also the id of the local
                // registration.
                Assert.False(appli.Donnees.Comptes.ContainsKey("TEL-0001"));
                Assert.Equal("Martin", (string)appli.Donnees.Comptes[appli.IdPortable]["NomProprio"]);
            }
            InscriptionPortableDB compte = appli.Base.Table<InscriptionPortableDB>().Single();
            Assert.Equal((appli.IdPortable, "Martin", true, true), (compte.IdPortable, compte.NomUser, compte.EstInscrit, compte.EstAutorise));
            Assert.IsType<InformationPortable>(appli.PageAffichee);
            Assert.Equal("Martin", await appli.SurFil(() => Champ(appli, "Nom").Text));
            // The authorisation loop now runs for this phone.
            await appli.Requete("GET /Mobile?mode=0&valeur=" + appli.IdPortable);
        }

        /// <summary>
        /// A phone that holds one account recovers another: the server must move the found one
        /// onto this phone's id, which keys every later call.
        /// </summary>
        [Fact]
        public async Task RecupererMonCompte_SurUnPortableQuiEnAUn_LeServeurLeGardeSousLIdDeCePortable()
        {
            // The phone is registered as TEL-0001 and recovers the account that the server stores
            // as TEL-0002.
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            await OuvrirMonCompte(appli);
            await TaperImage(appli, "download.png");
            await appli.AttendrePopup<RecuperationPortable>();
            await Remplir(appli, "Téléphone", "0623456789");
            await Remplir(appli, "Mot de passe", "Nuage7788");
            await appli.Taper("CHERCHER");

            await Appli.Attendre(() => appli.Popup == null, "la fermeture de la fenêtre");
            Assert.Equal(1, appli.Requetes("PUT /Mobile"));
            lock (appli.Donnees.Verrou)
            {
                Assert.False(appli.Donnees.Comptes.ContainsKey("TEL-0002"));
                Assert.Equal("Bernard", (string)appli.Donnees.Comptes["TEL-0001"]["NomProprio"]);
            }
            // The next authorisation pass.
            int passages = appli.Requetes("GET /Mobile?mode=0&valeur=TEL-0001");
            // Start triggers a new pass. Because passages was counted first, the wait needs a
            // request beyond the ones already made.
            BackgroundServiceAuthorisation.Start();
            await Appli.Attendre(() => appli.Requetes("GET /Mobile?mode=0&valeur=TEL-0001") > passages, "le passage");
            // The delay gives the pass time to write the server's answer into the local database
            // before it is read.
            await Task.Delay(500);
            InscriptionPortableDB compte = appli.Base.Table<InscriptionPortableDB>().Single();
            // The id is unchanged, but the local record now holds the recovered account's owner
            // name.
            Assert.Equal(("TEL-0001", "Bernard", true, true), (compte.IdPortable, compte.NomUser, compte.EstInscrit, compte.EstAutorise));
        }

        [Fact]
        public async Task Menu_AfficheLesTuilesEtEnvoieLeLienLu()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0004");

            await appli.Page<MainPage>();
            Assert.Equal("Bienvenue Claire", await appli.SurFil(() => appli.PageAffichee.Title));
            // The page shows today's date as a French long date.
            Assert.NotNull(await appli.SurFil(() => appli.Element<Label>(DateTime.Now.ToString("dddd d MMMM yyyy", new CultureInfo("fr-FR")))));
            // On a day rate, no hours tile; in Perso mode, the settings tile.
            Assert.Equal((false, true), await appli.SurFil(() => (appli.Tuile(3).IsVisible, appli.Tuile(9).IsVisible)));

            // Tile 5 marks link 2 as read only locally; it stays unsynchronised until a background
            // pass sends it.
            await appli.TaperTuile(5);

            LienDB livret = appli.Base.Find<LienDB>(2);
            Assert.Equal((true, false), (livret.EstLu, livret.Synchronise));
            // The company adds a document, after the ones already stored.
            lock (appli.Donnees.Verrou)
                ((JsonArray)appli.Donnees.Configuration["Liens"]).Add(new JsonObject { ["id"] = 5, ["Url"] = "https://documents.example/5" });
            // Back in the app after a while: the background service runs again.
            int passages = appli.Requetes("GET /DemandeAbsence");
            // Sleep followed by resume makes the background service run again. The test then waits
            // for the link upload, and for a new absence request that marks the end of the pass.
            await appli.SurFil(() => { Application.Current.SendSleep(); Application.Current.SendResume(); });
            await appli.Requete("POST /MettreAjourLien");
            await Appli.Attendre(() => appli.Requetes("GET /DemandeAbsence") > passages, "la fin du passage");
            // The server now lists links 1, 2 and 3 as read for TEL-0004, so link 2 has joined the
            // others.
            Assert.Equal(new[] { 1, 2, 3 }, appli.Donnees.LiensLus("TEL-0004").OrderBy(i => i));
            // Sent, and still read after the configuration reload that follows in the same pass.
            livret = appli.Base.Find<LienDB>(2);
            Assert.Equal((true, true), (livret.EstLu, livret.Synchronise));
            // The configuration reload stores the newly added link 5 with its URL.
            Assert.Equal("https://documents.example/5", appli.Base.Find<LienDB>(5).Lien);
        }

        [Fact]
        public async Task Parametres_SupprimerLesDonneesViderLesTablesSaufLeModeEtRechargeLaConfiguration()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            await appli.TaperTuile(9);
            await appli.Page<MainConfiguration>();
            Assert.NotNull(await appli.SurFil(() => appli.Element<Label>("Version 2.1.3")));
            // The configuration requests are counted before the delete, so that exactly one more
            // can be required afterwards.
            int configurations = appli.Requetes("GET /Configuration");
            Assert.Equal(2, appli.Compter<AbscenceDB>());

            appli.Repondre("Oui");
            // The trash button asks for confirmation, answered by the "Oui" queued just before.
            await TaperImage(appli, "Corbeille.jpg");

            await appli.Alerte("Traitement terminé");
            Assert.Equal(configurations + 1, appli.Requetes("GET /Configuration"));
            // Registration and absences are emptied, while the mode row stays at 1. The 8 towns
            // come back through the configuration reload.
            Assert.Equal(0, appli.Compter<InscriptionPortableDB>());
            Assert.Equal(0, appli.Compter<AbscenceDB>());
            Assert.Equal(1, appli.Base.Table<ModeDB>().Single().Mode);
            Assert.Equal(8, appli.Compter<VilleDB>());
            Assert.IsType<MainConfiguration>(appli.PageAffichee);
        }

        /// <summary>
        /// Fails when GetInfoPortable forces EstAutorise to true: the loop then never sees a
        /// phone stored as not authorised.
        /// </summary>
        [Fact]
        public async Task Autorisation_QuandLeServeurAutoriseLePortable_LeStockeAutoriseEtAppliqueLesLiensLus()
        {
            // Preparer and Lancer are called separately so that local links and server data can be
            // set before the app starts.
            await using Appli appli = new Appli();
            await appli.Preparer("TEL-0003", true);
            // The links a previous session loaded, none read.
            appli.Base.CreateTable<LienDB>();
            // The four links keep EstLu at its default of false, so any link read later comes from
            // the server's list.
            appli.Base.InsertAll(Enumerable.Range(1, 4).Select(id => new LienDB { Id = id, Lien = "https://documents.example/" + id }));
            lock (appli.Donnees.Verrou)
                appli.Donnees.Comptes["TEL-0003"]["EstAutorise"] = true;
            // On the server, only link 2 is marked read for TEL-0003.
            appli.Donnees.MarquerLiensLus("TEL-0003", new[] { 2 });

            await appli.Lancer(true);
            // The loop stores the account, then the links the server lists.
            await Appli.Attendre(() => appli.Base.Table<LienDB>().ToList().Any(l => l.EstLu), "les liens lus");

            // The loop stored the account as authorised, and only link 2 became read and
            // synchronised.
            Assert.True(appli.Base.Find<InscriptionPortableDB>("TEL-0003").EstAutorise);
            Assert.Equal(new[] { 2 }, appli.Base.Table<LienDB>().ToList().Where(l => l.EstLu && l.Synchronise).Select(l => l.Id));
            // Opening the absences page from tile 2 shows the authorised app stays usable.
            await appli.TaperTuile(2);
            await appli.Page<AbscencesPage>();
        }

        /// <summary>
        /// The phone's record cannot be read during a pass (the request fails on its way): the
        /// pass is skipped and the registration stays as it was.
        /// </summary>
        [Fact]
        public async Task Autorisation_ErreurReseauSurLaFicheDuPortable_GardeLInscription()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            // Only requests to /Mobile fail. ControleAccess still reaches the server, so its count
            // shows that a pass has run.
            HttpClient.DefaultProxy = new ProxySauf(new Uri(appli.UrlServeur), "/Mobile");
            int controles = appli.Requetes("GET /ControleAccess");
            BackgroundServiceAuthorisation.Start();
            await Appli.Attendre(() => appli.Requetes("GET /ControleAccess") > controles, "le passage");
            await Task.Delay(500);
            InscriptionPortableDB compte = appli.Base.Table<InscriptionPortableDB>().Single();
            // The registration keeps its id and its registered state after the failed read.
            Assert.Equal(("TEL-0001", true), (compte.IdPortable, compte.EstInscrit));
        }

        /// <summary>
        /// Sends the requests for one path to a closed port, the others to the server.
        /// </summary>
        sealed class ProxySauf : IWebProxy
        {
            readonly Uri serveur;
            readonly string chemin;

            public ProxySauf(Uri serveur, string chemin)
            {
                this.serveur = serveur;
                this.chemin = chemin;
            }

            public ICredentials Credentials { get; set; }

            /// <summary>
            /// The comparison uses AbsolutePath, so "/Mobile?mode=0&amp;valeur=..." matches
            /// whatever its query. Matching requests go to port 1 on loopback, where the connection
            /// fails; all others go to the test server.
            /// </summary>
            public Uri GetProxy(Uri destination) => destination.AbsolutePath == chemin ? new Uri("http://127.0.0.1:1") : serveur;

            /// <summary>
            /// Because nothing is ever bypassed, every request, loopback ones included, is sent
            /// where GetProxy says.
            /// </summary>
            public bool IsBypassed(Uri host) => false;
        }

        /// <summary>
        /// The loop's refusal ends the process: the start program runs in a child process, on this
        /// test's server and data folder.
        /// </summary>
        [Fact]
        public async Task Autorisation_QuandLeServeurRefuseLePortable_AlerteEtQuitteLAppli()
        {
            await using Appli appli = new Appli();
            await appli.Preparer("TEL-0001", true);
            lock (appli.Donnees.Verrou)
                appli.Donnees.Comptes["TEL-0001"]["EstAutorise"] = false;

            // The child inherits this process's environment, including the data folder and phone
            // id that Preparer set. That is why it sees the prepared database.
            ProcessStartInfo demarrage = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            demarrage.ArgumentList.Add(typeof(MainActivity).Assembly.Location);
            demarrage.ArgumentList.Add("60");
            // http_proxy points the child's requests at this test's server.
            demarrage.Environment["http_proxy"] = appli.UrlServeur;
            using Process processus = Process.Start(demarrage);
            // Standard output is read asynchronously before waiting, so a full pipe cannot stop
            // the child from exiting.
            Task<string> sortie = processus.StandardOutput.ReadToEndAsync();

            // The child must exit within 30 seconds and report success (exit code 0).
            Assert.True(processus.WaitForExit(30000), "L'appli ne s'est pas arrêtée");
            Assert.Equal(0, processus.ExitCode);
            // The child prints its alert to standard output: a header line with the alert title,
            // then the refusal message.
            Assert.Contains("[Alerte] MELRIREL | Martin" + Environment.NewLine + "Vous n'êtes pas autorisés à utiliser l'application", await sortie);
            // The server saw exactly one authorisation request before the process ended.
            Assert.Equal(1, appli.Requetes("GET /Mobile?mode=0&valeur=TEL-0001"));
        }

        /// <summary>
        /// A shared tablet (Public mode) at its login page.
        /// </summary>
        internal static async Task<Appli> DemarrerTablette()
        {
            Appli appli = new Appli();
            await appli.Preparer("tablette-test", false);
            // Mode 0 is stored before Lancer, so the app reads Public mode on start and shows the
            // login page.
            appli.Base.CreateTable<ModeDB>();
            appli.Base.Insert(new ModeDB { Mode = 0 });
            await appli.Lancer(false);
            await appli.Page<ConnexionPage>();
            return appli;
        }

        internal static async Task SeConnecter(Appli appli, string telephone, string motDePasse)
        {
            await Remplir(appli, "Numéro de téléphone", telephone);
            await Remplir(appli, "Mode de passe", motDePasse);
            await appli.Taper("Connexion");
        }

        /// <summary>
        /// Menu, tile 9 "Paramètres", then "Mon compte".
        /// </summary>
        static async Task OuvrirMonCompte(Appli appli)
        {
            // From the menu, tile 9 opens the settings, and the AddPhone image opens the account
            // page.
            await appli.Page<MainPage>();
            await appli.TaperTuile(9);
            await appli.Page<MainConfiguration>();
            await TaperImage(appli, "AddPhone.png");
            await appli.Page<InformationPortable>();
        }

        /// <summary>
        /// The entry of the shown popup or page with that placeholder (the pages name none).
        /// </summary>
        static Entry Champ(Appli appli, string placeholder) =>
            ((Element)appli.Popup ?? appli.PageAffichee).Descendants().OfType<Entry>().Single(e => e.Placeholder == placeholder);

        /// <summary>
        /// The entry's text is set on the UI thread through SurFil, like every UI change in these
        /// tests.
        /// </summary>
        static Task Remplir(Appli appli, string placeholder, string texte) => appli.SurFil(() => Champ(appli, placeholder).Text = texte);

        /// <summary>
        /// Taps the image button of the shown page that shows that image file.
        /// </summary>
        static async Task TaperImage(Appli appli, string image)
        {
            // Only buttons whose source is a FileImageSource with that file name match. Single
            // throws if none or more than one does.
            ImageButton bouton = await appli.SurFil(() => appli.PageAffichee.Descendants().OfType<ImageButton>()
                .Single(b => (b.Source as FileImageSource)?.File == image));
            await appli.Taper(bouton);
        }
    }
}
