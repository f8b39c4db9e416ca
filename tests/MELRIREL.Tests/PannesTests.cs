/*
 * End-to-end UI tests for reporting a breakdown on a piece of equipment and for sending messages
 * with attachments, driven through the Xamarin.Forms pages of a running Appli. Each test starts
 * its own Appli for the device id "TEL-0001" and acts on the UI thread through SurFil. Answers to
 * confirmation dialogs are supplied with Repondre before the tap that raises them. Results are
 * checked in two places: the JSON bodies the app posted, read from appli.Donnees, and the rows in
 * the local SQLite base. The static helpers at the end chain navigation, typing, saving and
 * polling so that each test reads as a sequence of user steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using MELRIREL.ENTITE;
using MELRIREL.TABLES;
using MELRIREL.VIEWS;
using Plugin.Media;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace MELRIREL.Tests
{
    /// <summary>
    /// Breakdown reports (RechercheMateriel, DetailPage, PannesPage) and messages to HR
    /// (ContactSocialPage, ContactsPage), on the phone TEL-0001 against the server stand-in.
    /// </summary>
    public class PannesTests
    {
        /// <summary>
        /// Full report by reference: the first camera shot is cancelled, so only the second yields
        /// test.jpg. The picked file then follows it, so two photos are stored and two are posted,
        /// in that order. The second file is 10 zero bytes, so its Base64Fichier must equal the
        /// Base64 of new byte[10]. Selecting type index 1 is expected to reach the server as id 2.
        /// Source 2 marks breakdown files in FichierDB.
        /// </summary>
        [Fact]
        public async Task SignalerUnePanne_ParSaReference_EnvoieLeSignalementEtSesPhotos()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            await OuvrirRecherche(appli);
            appli.Repondre("Oui");
            await Rechercher(appli, "00012");
            Assert.Equal("Creer une panne pour: Engin Mini-pelle 5 t", (await appli.Alerte("Creer une panne")).Message);
            DetailPage page = await appli.Page<DetailPage>();
            Assert.Equal("Engin Mini-pelle 5 t", page.Title);

            // Yesterday is used so the assertion on DatePanne shows the picked date was sent
            // rather than today's default; only the date part is compared.
            DateTime hier = DateTime.Today.AddDays(-1);
            await appli.SurFil(() =>
            {
                Picker types = page.Descendants().OfType<Picker>().Single();
                Assert.Equal(new[] { "Fuite hydraulique", "Moteur", "Autre (à préciser)" }, types.Items);
                types.SelectedIndex = 1;
                page.Descendants().OfType<DatePicker>().Single().Date = hier;
            });
            await Ecrire(appli, "Ne démarre plus");
            ((MediaImplementation)CrossMedia.Current).ProchainePriseAnnulee = true;
            await appli.Taper("Prendre une photo");
            await appli.Taper("Prendre une photo");
            FilePicker.Choix.Enqueue(new[] { Fichier("moteur.png", 10) });
            await appli.Taper("Mes photos");
            Assert.Equal(new[] { "test.jpg", "moteur.png" }, (await Lignes<FichierDB>(appli)).Select(f => f.NomFichier));

            await Sauvegarder(appli);
            await appli.Alerte("Votre remarque a été prise en compte");
            await appli.Page<MainPage>();

            // Single() also proves that exactly one breakdown was posted for this device.
            JsonObject recue = Pannes(appli).Single();
            Assert.Equal("ST00012", (string)recue["Dcod"]);
            Assert.Equal(2, (int)recue["id"]);
            Assert.Equal("Ne démarre plus", (string)recue["Commentraire"]);
            Assert.Equal(hier, DateTime.Parse((string)recue["DatePanne"]).Date);
            Assert.Equal(new[] { "test.jpg", "moteur.png" }, NomsFichiers(recue));
            Assert.Equal(Convert.ToBase64String(new byte[10]), (string)recue["fichiers"][1]["Base64Fichier"]);
            PanneDB stockee = appli.Base.Table<PanneDB>().Single();
            Assert.True(stockee.Synchronise);
            Assert.Equal(2, appli.Base.Table<FichierDB>().Count(f => f.Source == 2 && f.IdParent == stockee.id));
        }

        /// <summary>
        /// A two-character reference is rejected before any lookup, while "99999" passes the length
        /// check but is not found; in both cases the search page stays displayed.
        /// </summary>
        [Fact]
        public async Task RechercherUneReference_TropCourteOuInconnue_AfficheLErreur()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            await OuvrirRecherche(appli);

            await Rechercher(appli, "12");
            Assert.Equal("Erreur: Saisir une référence valide", (await appli.Alerte("référence valide")).Message);
            await Rechercher(appli, "99999");
            Assert.Equal("Erreur: réference inconnue: 99999", (await appli.Alerte("réference inconnue")).Message);
            Assert.IsType<RechercheMateriel>(appli.PageAffichee);
        }

        /// <summary>
        /// Scanning: the first scan (ST00025) is answered "Non", so no detail page opens. The test
        /// then waits for the scanner to analyse again before sending ST00012 twice. Only two
        /// "Creer une panne" alerts in total show that the duplicate scan caused no second lookup.
        /// Type index 2 requires a comment, so the first save fails and stores nothing; after the
        /// comment is written it is posted with id 3.
        /// </summary>
        [Fact]
        public async Task SignalerUnePanne_ParScan_LeTypeAPreciserExigeUnCommentaire()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            await OuvrirRecherche(appli);
            await appli.Taper("Activer lecteur code barre");
            ZXingScannerView scanner = appli.Element<ZXingScannerView>("BarCode");
            // Local helper that builds a CODE_128 scan result carrying only the text; raw bytes
            // and result points are left null.
            ZXing.Result Code(string texte) => new ZXing.Result(texte, null, null, ZXing.BarcodeFormat.CODE_128);
            appli.Repondre("Non", "Oui");
            scanner.RaiseScanResult(Code("ST00025"));
            await appli.Alerte("Creer une panne");
            // Without this wait the next scan could be raised while analysis is still paused after
            // the previous dialog, and the test would not show how repeated scans are handled.
            await Appli.Attendre(() => scanner.IsAnalyzing, "le scanner prêt");
            // The code stays in front of the camera: one lookup.
            scanner.RaiseScanResult(Code("ST00012"));
            scanner.RaiseScanResult(Code("ST00012"));
            DetailPage page = await appli.Page<DetailPage>();
            await appli.SurFil(() => page.Descendants().OfType<Picker>().Single().SelectedIndex = 2);

            await Sauvegarder(appli);
            Assert.Equal("Erreur: Le commentaire est obligatoire pour ce type de panne", (await appli.Alerte("commentaire")).Message);
            // Assert.Same checks that the validation error left the very same DetailPage instance
            // in place, so the user's choices are kept.
            Assert.Same(page, appli.PageAffichee);
            Assert.Equal(0, appli.Compter<PanneDB>());

            await Ecrire(appli, "Godet fendu");
            await Sauvegarder(appli);
            await appli.Page<MainPage>();
            JsonObject recue = Pannes(appli).Single();
            Assert.Equal(3, (int)recue["id"]);
            Assert.Equal("Godet fendu", (string)recue["Commentraire"]);
            Assert.Equal(2, Plateforme.Alertes.Count(a => a.Message.StartsWith("Creer une panne")));
        }

        /// <summary>
        /// On a tablet, saving returns to the login page instead of the menu. The navigation stack
        /// is rebuilt so it holds only SplashScreen and ConnexionPage.
        /// </summary>
        [Fact]
        public async Task SignalerUnePanne_SurTablette_EnvoieEtRevientALaConnexion()
        {
            await using Appli appli = await CompteTests.DemarrerTablette();
            await CompteTests.SeConnecter(appli, "0612345678", "Soleil2024");
            await appli.Page<MainPage>();
            await OuvrirRecherche(appli);
            appli.Repondre("Oui");
            await Rechercher(appli, "00012");
            await appli.Page<DetailPage>();
            await Ecrire(appli, "Flexible percé");

            await Sauvegarder(appli);
            await appli.Alerte("Votre remarque a été prise en compte");
            await appli.Page<ConnexionPage>();
            // The stack is read inside SurFil because Navigation must be accessed on the UI
            // thread.
            Assert.Equal(new[] { typeof(SplashScreen), typeof(ConnexionPage) },
                await appli.SurFil(() => appli.PageAffichee.Navigation.NavigationStack.Select(p => p.GetType()).ToArray()));
            Assert.Equal("Flexible percé", (string)Pannes(appli).Single()["Commentraire"]);
        }

        /// <summary>
        /// Report with no reference while offline: the type picker is hidden and the visible Entry
        /// takes the equipment description. The save shows a connection error, yet it still returns
        /// to the menu and keeps the report locally, unsynchronised. The report is stored under the
        /// type whose Libelle is "Casse".
        /// </summary>
        [Fact]
        public async Task SignalerUnePanne_SansReferenceHorsReseau_ResteEnAttente()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            await OuvrirRecherche(appli);
            appli.Repondre("Oui");
            await appli.Taper("Panne sur matériel sans N°TALTAVEX");
            Assert.Equal("Creer une panne pour: Divers Sans référence", (await appli.Alerte("Creer une panne")).Message);
            DetailPage page = await appli.Page<DetailPage>();
            await appli.SurFil(() =>
            {
                Assert.False(page.Descendants().OfType<Picker>().Single().IsVisible);
                // Several Entry controls may exist on the page; the filter keeps the one currently
                // visible.
                page.Descendants().OfType<Entry>().Single(e => e.IsVisible).Text = "Disqueuse";
            });

            Connectivity.NetworkAccess = NetworkAccess.None;
            await Sauvegarder(appli);
            Assert.Equal("Erreur: Pas de connexion internet", (await appli.Alerte("Erreur")).Message);
            await appli.Page<MainPage>();

            // Requetes counts the requests received for the given method and path; zero proves
            // nothing was posted.
            Assert.Equal(0, appli.Requetes("POST /Panne"));
            PanneDB stockee = appli.Base.Table<PanneDB>().Single();
            Assert.False(stockee.Synchronise);
            Assert.Equal("Disqueuse", stockee.DetaitMateriel);
            Assert.Equal("Casse", appli.Base.Table<TypePanneDossierDB>().Single(t => t.id == stockee.idPanne).Libelle);
        }

        /// <summary>
        /// Two reports saved offline are listed in PannesPage. Synchronising the first posts it and
        /// removes its row. Deleting the second removes its row, its PanneDB record and its photo,
        /// while the first report and its photo stay in the base. Exactly one POST is made in
        /// total.
        /// </summary>
        [Fact]
        public async Task PannesEnAttente_SynchroniserOuSupprimerUneLigne()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            Connectivity.NetworkAccess = NetworkAccess.None;
            await SignalerPanne(appli, "00012");
            await SignalerPanne(appli, "00025");
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            ListView liste = await OuvrirPannes(appli);
            List<PanneDisplay> pannes = await Lignes<PanneDisplay>(appli);
            Assert.Equal(new[] { "ST00012", "ST00025" }, pannes.Select(p => p.Dcod));

            appli.Repondre("Oui");
            await appli.Menu(liste, pannes[0], "Synchroniser");
            await appli.Alerte("Synchroniser cette panne");
            await AttendreLignes<PanneDisplay>(appli, 1);
            Assert.Equal("ST00012", (string)Pannes(appli).Single()["Dcod"]);
            // idDB links a display row back to its PanneDB record.
            Assert.True(appli.Base.Get<PanneDB>(pannes[0].idDB).Synchronise);

            appli.Repondre("Oui");
            await appli.Menu(liste, pannes[1], "Supprimer");
            await appli.Alerte("Supprimer cette panne");
            await AttendreLignes<PanneDisplay>(appli, 0);
            Assert.Equal(new[] { pannes[0].idDB }, appli.Base.Table<PanneDB>().Select(p => p.id));
            Assert.Equal(new[] { pannes[0].idDB }, appli.Base.Table<FichierDB>().Select(f => f.IdParent));
            Assert.Equal(1, appli.Requetes("POST /Panne"));
        }

        /// <summary>
        /// Message with three attachments: a camera shot, a PDF and a picked image. Deleting the
        /// first list row removes the camera shot, leaving two files. The size label is expected to
        /// read 1.0 formatted with N2 in the current culture. Source 1 marks message files in
        /// FichierDB.
        /// </summary>
        [Fact]
        public async Task EcrireUnMessage_EnvoieLeMessageEtSesPiecesJointes()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            await appli.TaperTuile(6);
            await appli.Page<ContactSocialPage>();
            await Ecrire(appli, "Demande d'acompte");
            await appli.Taper("Prendre une photo");
            FilePicker.Choix.Enqueue(new[] { Fichier("bulletin.pdf", 786432) });
            await appli.Taper("Joindre un fichier");
            FilePicker.Choix.Enqueue(new[] { Fichier("arret.png", 3) });
            await appli.Taper("Mes photos");
            // Element is used here as a presence check: it locates the label by its text, and the
            // returned value is not used.
            appli.Element<Label>("3 Piece(s) jointe(s)");

            appli.Repondre("Oui");
            await appli.Menu(Liste(appli), (await Lignes<FichierDB>(appli))[0], "Supprimer");
            await appli.Alerte("Supprimer la capture");
            await AttendreLignes<FichierDB>(appli, 2);
            appli.Element<Label>("2 Piece(s) jointe(s)");
            appli.Element<Label>(string.Format("Taille total {0:N2} Mo", 1.0));

            await Envoyer(appli);
            await appli.Page<MainPage>();
            JsonObject recu = Messages(appli).Single();
            Assert.Equal("Demande d'acompte", (string)recu["Message"]);
            Assert.Equal(new[] { "bulletin.pdf", "arret.png" }, NomsFichiers(recu));
            Assert.True(appli.Base.Table<ContactSocialDB>().Single().Synchronise);
            Assert.Equal(2, appli.Base.Table<FichierDB>().Count(f => f.Source == 1));
        }

        /// <summary>
        /// Three messages are sent offline; only the first carries a file, and only its error alert
        /// is checked. Once back online, tapping a row reopens it for editing. Sending the edit
        /// posts it with its file and returns to ContactsPage with two rows left. The second row is
        /// synchronised from its menu and the third deleted, leaving two synchronised records and
        /// two messages received.
        /// </summary>
        [Fact]
        public async Task MessagesNonEnvoyes_ReprendreSynchroniserOuSupprimer()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            Connectivity.NetworkAccess = NetworkAccess.None;
            await EcrireMessage(appli, "Premier", Fichier("mutuelle.pdf", 5));
            Assert.Equal("Erreur: Pas de connexion internet", (await appli.Alerte("Erreur")).Message);
            await EcrireMessage(appli, "Deuxième");
            await EcrireMessage(appli, "Troisième");
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            ListView liste = await OuvrirMessages(appli);
            List<ContactSocialDB> messages = await Lignes<ContactSocialDB>(appli);
            Assert.Equal(new[] { "Premier", "Deuxième", "Troisième" }, messages.Select(m => m.Message));

            await appli.TaperLigne(liste, messages[0]);
            await appli.Page<ContactSocialPage>();
            appli.Element<Label>("1 Piece(s) jointe(s)");
            await Ecrire(appli, "Premier, corrigé");
            await Envoyer(appli);
            await appli.Page<ContactsPage>();
            await AttendreLignes<ContactSocialDB>(appli, 2);
            JsonObject recu = Messages(appli).Single();
            Assert.Equal("Premier, corrigé", (string)recu["Message"]);
            Assert.Equal(new[] { "mutuelle.pdf" }, NomsFichiers(recu));

            appli.Repondre("Oui");
            await appli.Menu(liste, messages[1], "Synchroniser");
            await appli.Alerte("Synchroniser le message");
            await AttendreLignes<ContactSocialDB>(appli, 1);
            Assert.Equal("Deuxième", (string)Messages(appli).Last()["Message"]);

            appli.Repondre("Oui");
            await appli.Menu(liste, messages[2], "Supprimer");
            await appli.Alerte("Supprimer le message");
            await AttendreLignes<ContactSocialDB>(appli, 0);
            Assert.Equal(new[] { true, true }, appli.Base.Table<ContactSocialDB>().Select(m => m.Synchronise));
            Assert.Equal(2, Messages(appli).Count);
        }

        /// <summary>
        /// "Synchroniser" on each list sends every pending item in one request: one POST for both
        /// reports and one for both messages. Each report keeps its own test.jpg, and only
        /// "Premier" carries mutuelle.pdf.
        /// </summary>
        [Fact]
        public async Task ToutSynchroniser_EnvoieLesPannesEtLesMessagesEnAttente()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            await PreparerEnAttente(appli);

            await OuvrirPannes(appli);
            await ToutSynchroniser<PanneDisplay>(appli);
            await appli.Alerte("Synchroniser les pannes");
            Assert.Equal(1, appli.Requetes("POST /Panne"));
            Assert.Equal(new[] { "ST00012", "ST00025" }, Pannes(appli).Select(p => (string)p["Dcod"]));
            Assert.All(Pannes(appli), p => Assert.Equal(new[] { "test.jpg" }, NomsFichiers(p)));
            Assert.All(appli.Base.Table<PanneDB>().ToList(), p => Assert.True(p.Synchronise));

            // Retour is needed because OuvrirMessages starts from tile 6 of the menu.
            await Retour(appli);
            await OuvrirMessages(appli);
            await ToutSynchroniser<ContactSocialDB>(appli);
            await appli.Alerte("Synchroniser le(s) message(s)");
            Assert.Equal(1, appli.Requetes("POST /ContactSocial"));
            Assert.Equal(new[] { "Premier", "Deuxième" }, Messages(appli).Select(m => (string)m["Message"]));
            Assert.Equal(new[] { "mutuelle.pdf" }, NomsFichiers(Messages(appli)[0]));
            Assert.All(appli.Base.Table<ContactSocialDB>().ToList(), m => Assert.True(m.Synchronise));
        }

        /// <summary>
        /// Breakdown n and message n share IdParent n in FichierDB: editing the message keeps the
        /// breakdown's photo, and deleting the breakdown keeps the message's file.
        /// </summary>
        [Fact]
        public async Task FichiersPartageantIdParent_ModifierUnMessageOuSupprimerUnePanne_GardeLesFichiersDeLAutre()
        {
            // Here the second message carries conges.pdf. The first message is edited and sent,
            // then the second report is deleted. The assertions afterwards check that the
            // remaining report still has its test.jpg and the second message still has conges.pdf.
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            await PreparerEnAttente(appli, Fichier("conges.pdf", 5));

            ListView messages = await OuvrirMessages(appli);
            await appli.TaperLigne(messages, (await Lignes<ContactSocialDB>(appli))[0]);
            await appli.Page<ContactSocialPage>();
            await Ecrire(appli, "Premier, corrigé");
            await Envoyer(appli);
            await appli.Page<ContactsPage>();
            await Retour(appli);

            ListView pannes = await OuvrirPannes(appli);
            appli.Repondre("Oui");
            await appli.Menu(pannes, (await Lignes<PanneDisplay>(appli))[1], "Supprimer");
            await AttendreLignes<PanneDisplay>(appli, 1);
            await ToutSynchroniser<PanneDisplay>(appli);
            Assert.Equal(new[] { "test.jpg" }, NomsFichiers(Pannes(appli).Single()));

            await Retour(appli);
            await OuvrirMessages(appli);
            await ToutSynchroniser<ContactSocialDB>(appli);
            Assert.Equal(new[] { "conges.pdf" }, NomsFichiers(Messages(appli).Last()));
        }

        // MainPage tile 1.
        static async Task OuvrirRecherche(Appli appli)
        {
            await appli.TaperTuile(1);
            await appli.Page<RechercheMateriel>();
        }

        // From the menu, RechercheMateriel's toolbar icon.
        static async Task<ListView> OuvrirPannes(Appli appli)
        {
            // PannesPage is only reachable from RechercheMateriel, so the search page is opened
            // first; Single() fails if the toolbar holds more than one item.
            await OuvrirRecherche(appli);
            await appli.Taper(appli.PageAffichee.ToolbarItems.Single());
            await appli.Page<PannesPage>();
            return Liste(appli);
        }

        // From the menu, tile 6 then ContactSocialPage's toolbar icon.
        static async Task<ListView> OuvrirMessages(Appli appli)
        {
            await appli.TaperTuile(6);
            await appli.Page<ContactSocialPage>();
            await appli.Taper(appli.PageAffichee.ToolbarItems.Single());
            await appli.Page<ContactsPage>();
            return Liste(appli);
        }

        /// <summary>
        /// Sets the text and then calls OnSearchButtonPressed, as the keyboard's search key would;
        /// setting Text alone does not start a search. Runs on the UI thread through SurFil.
        /// </summary>
        static Task Rechercher(Appli appli, string texte) => appli.SurFil(() =>
        {
            SearchBar barre = appli.PageAffichee.Descendants().OfType<SearchBar>().Single();
            barre.Text = texte;
            ((ISearchBarController)barre).OnSearchButtonPressed();
        });

        // The page's comment or message.
        static Task Ecrire(Appli appli, string texte) => appli.SurFil(() => appli.PageAffichee.Descendants().OfType<Editor>().Single().Text = texte);

        // DetailPage's save image, "Sauvegarder ce signalement" answered Oui.
        static Task Sauvegarder(Appli appli)
        {
            // The answer must be set before the tap, because the confirmation is raised as part of
            // handling the tap.
            appli.Repondre("Oui");
            // Assumes the page has exactly one ImageButton; Single() throws otherwise.
            return appli.Taper(appli.PageAffichee.Descendants().OfType<ImageButton>().Single());
        }

        // ContactSocialPage's save image, "Envoyer ce message?" answered Oui.
        static Task Envoyer(Appli appli) => Sauvegarder(appli);

        // A report on the reference, of its first type, with a comment and a camera shot.
        static async Task SignalerPanne(Appli appli, string reference)
        {
            // "Oui" answers the "Creer une panne" prompt raised by the search. With no picker
            // change, the report keeps its default type. The camera shot adds test.jpg.
            await OuvrirRecherche(appli);
            appli.Repondre("Oui");
            await Rechercher(appli, reference);
            await appli.Page<DetailPage>();
            await Ecrire(appli, "Panne " + reference);
            await appli.Taper("Prendre une photo");
            await Sauvegarder(appli);
            await appli.Page<MainPage>();
        }

        /// <summary>
        /// Each file is queued on FilePicker.Choix just before its own "Joindre un fichier" tap, so
        /// attachments are picked one per tap and in the order given; with no files, the message is
        /// sent bare.
        /// </summary>
        static async Task EcrireMessage(Appli appli, string texte, params string[] fichiers)
        {
            await appli.TaperTuile(6);
            await appli.Page<ContactSocialPage>();
            await Ecrire(appli, texte);
            foreach (string fichier in fichiers)
            {
                FilePicker.Choix.Enqueue(new[] { fichier });
                await appli.Taper("Joindre un fichier");
            }
            await Envoyer(appli);
            await appli.Page<MainPage>();
        }

        // Offline: reports on ST00012 and ST00025 (a photo each), messages "Premier" (mutuelle.pdf)
        // and "Deuxième" (with the files given); then the network comes back.
        static async Task PreparerEnAttente(Appli appli, params string[] fichiersDeuxieme)
        {
            // The network is cut first so all four items stay pending; it is restored only at the
            // end, so the caller starts online with everything still unsent.
            Connectivity.NetworkAccess = NetworkAccess.None;
            await SignalerPanne(appli, "00012");
            await SignalerPanne(appli, "00025");
            await EcrireMessage(appli, "Premier", Fichier("mutuelle.pdf", 5));
            await EcrireMessage(appli, "Deuxième", fichiersDeuxieme);
            Connectivity.NetworkAccess = NetworkAccess.Internet;
        }

        // The page's "Synchroniser" toolbar item, confirmed; then its list is empty.
        static async Task ToutSynchroniser<T>(Appli appli)
        {
            // After confirmation, the test waits for the list to empty rather than for an alert,
            // since every sent item leaves the list.
            appli.Repondre("Oui");
            await appli.Taper("Synchroniser");
            await AttendreLignes<T>(appli, 0);
        }

        // Back to the menu, a page at a time.
        static async Task Retour(Appli appli)
        {
            while (!(appli.PageAffichee is MainPage))
            {
                Page page = appli.PageAffichee;
                // SurFil returns the PopAsync task itself, so the outer await gets that task and
                // the inner await waits for the pop to finish.
                await await appli.SurFil(() => page.Navigation.PopAsync());
                // The displayed page is compared with the one captured before popping, so each
                // loop pass ends only once navigation has really moved back one page.
                await Appli.Attendre(() => appli.PageAffichee != page, "la page précédente");
            }
            await appli.Page<MainPage>();
        }

        /// <summary>
        /// Single() throws if the displayed page has no ListView or more than one.
        /// </summary>
        static ListView Liste(Appli appli) => appli.PageAffichee.Descendants().OfType<ListView>().Single();

        // The rows of the page's list.
        static Task<List<T>> Lignes<T>(Appli appli) => appli.SurFil(() => Liste(appli).ItemsSource.Cast<T>().ToList());

        /// <summary>
        /// Polls until the row count equals nombre; Lignes is waited on synchronously through
        /// .Result inside the predicate. The text names what is awaited, for example "0 ligne(s)".
        /// </summary>
        static Task AttendreLignes<T>(Appli appli, int nombre) =>
            Appli.Attendre(() => Lignes<T>(appli).Result.Count == nombre, nombre + " ligne(s)");

        /// <summary>
        /// Creates a new GUID-named temp folder for each file, so repeated names such as the same
        /// PDF in two tests never overwrite each other. The file holds taille zero bytes; for
        /// example taille 3 gives a 3-byte file.
        /// </summary>
        static string Fichier(string nom, int taille)
        {
            string dossier = Path.Combine(Path.GetTempPath(), "melrirel-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dossier);
            string chemin = Path.Combine(dossier, nom);
            File.WriteAllBytes(chemin, new byte[taille]);
            return chemin;
        }

        static List<JsonObject> Pannes(Appli appli)
        {
            // Reads under Donnees.Verrou and returns a copy, so assertions see a stable list even
            // if another request is recorded meanwhile. A device with nothing received yields an
            // empty list.
            lock (appli.Donnees.Verrou)
                return appli.Donnees.Pannes.TryGetValue("TEL-0001", out List<JsonObject> pannes) ? pannes.ToList() : new List<JsonObject>();
        }

        static List<JsonObject> Messages(Appli appli)
        {
            lock (appli.Donnees.Verrou)
                return appli.Donnees.Messages.TryGetValue("TEL-0001", out List<JsonObject> messages) ? messages.ToList() : new List<JsonObject>();
        }

        /// <summary>
        /// A body without a "fichiers" array gives an empty list; otherwise the file names are
        /// returned in their posted order.
        /// </summary>
        static IEnumerable<string> NomsFichiers(JsonObject envoi) =>
            ((JsonArray)envoi["fichiers"] ?? new JsonArray()).Select(f => (string)f["NomFichier"]).ToList();
    }
}
