using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using MELRIREL.ENTITE;
using MELRIREL.TABLES;
using MELRIREL.VIEWS;
using MELRIREL.VIEWSMODELS;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace MELRIREL.Tests
{
    /// <summary>
    /// Absence requests, on the phone registered as TEL-0001 (authorised): its absence
    /// days (offsets -3 whole, -5 morning) and requests (+10 validated, -20 refused) come from
    /// stubs/server/donnees.json.
    /// </summary>
    public class AbsencesTests
    {
        const string Compte = "TEL-0001";
        // Globals.GetListPeriodeAbscences and GetListChoixReponseAbscence.
        const int FinMatinee = 1, FinJournee = 2, RepriseMatin = 3, RepriseApresMidi = 4;
        /// <summary>
        /// Answer-mode ids, matched against Choix.Id in picker 6; Papier needs no contact text, so
        /// saving with it goes straight to the final distribution check.
        /// </summary>
        const int Sms = 1, Mail = 2, Papier = 3;

        [Fact]
        public async Task VoirSesDemandesEtAbsences_ColoreesParStatutEtParDate()
        {
            await using Appli appli = await Appli.Demarrer(Compte);
            AbscencesPage page = await OuvrirAbsences(appli);

            // The server copies arrive already synchronised: +10 days with status 3 and -20 with
            // status 2, newest first, which is also the order the list shows them in.
            Assert.Equal(new[] { (10, 3), (-20, 2) }, appli.Base.Table<AbscenceDB>().Where(a => a.EstSynchronise).ToList()
                .OrderByDescending(a => a.DateDebut).Select(a => ((a.DateDebut - DateTime.Today).Days, a.Statut)));
            List<AbscenceDB> demandes = await Lignes<AbscenceDB>(appli, page, 0);
            Assert.Equal(new[] { DateTime.Today.AddDays(10), DateTime.Today.AddDays(-20) }, demandes.Select(d => d.DateDebut));
            // Row colour follows the request's state: status 3 GreenYellow, status 2 Red, unsent
            // Wheat, sent but unhandled Yellow, status 4 Orange, as the later tests assert.
            Assert.Equal(new[] { Color.GreenYellow, Color.Red }, await Couleurs(appli, page, 0, demandes));

            // The company's absence days; the list shows those on weekdays, past ones red.
            Assert.Equal(new[] { (-5, true, false), (-3, true, true) }, appli.Base.Table<JourneeAbsenceDB>().ToList()
                .OrderBy(j => j.Date).Select(j => ((j.Date - DateTime.Today).Days, j.Matin, j.ApresMidi)));
            // Weekend days are filtered out because the list hides them; rows are newest first, so
            // -3 ("Complète", whole day) comes before -5 ("Matin", morning only), and column 1
            // holds that text.
            var attendus = new[] { (-3, "Complète"), (-5, "Matin") }.Where(j => EstEnSemaine(DateTime.Today.AddDays(j.Item1)));
            List<JourneeAbsenceDB> jours = await Lignes<JourneeAbsenceDB>(appli, page, 1);
            Assert.Equal(attendus.Select(j => DateTime.Today.AddDays(j.Item1)), jours.Select(j => j.Date));
            Assert.Equal(attendus.Select(j => j.Item2), await Textes(appli, page, 1, jours, 1));
            Assert.All(await Couleurs(appli, page, 1, jours), c => Assert.Equal(Color.Red, c));
        }

        [Fact]
        public async Task FaireUneDemande_EnregistreeNonEnvoyee()
        {
            await using Appli appli = await Appli.Demarrer(Compte);
            AbscencesPage liste = await OuvrirAbsences(appli);
            // Computed before the new request page opens, from the server's holidays, so the
            // Monday-to-Thursday span has no holiday in it.
            DateTime lundi = LundiSansFerie(appli);
            AbscencePage page = await Nouveau(appli);

            // Monday evening to Thursday morning: Tuesday and Wednesday.
            await Periode(appli, page, lundi, FinJournee, lundi.AddDays(3), RepriseMatin);
            Assert.Equal(2, Vm(page).NombreJrsAbscence);
            // 1.5 annual plus 0.5 RTT equals the 2 days, which makes the BRAVO label appear.
            await Repartir(appli, page, 1.5, 0.5, 0, 0);
            Assert.True(appli.Element<Label>("BRAVO!!!").IsVisible);
            await ModeReponse(appli, page, Mail);
            // Choosing Mail fills the Mobile_Ou_Mail entry without any typing.
            Assert.Equal("julien.martin@melrirel.example", appli.Element<Entry>("Mobile_Ou_Mail").Text);
            await appli.SurFil(() => page.Descendants().OfType<Editor>().Single().Text = "Vacances");
            await Enregistrer(appli, page);

            // Saving brings the app back to the list; the new request is the only unsynchronised
            // row, because every server copy is synchronised.
            await appli.Page<AbscencesPage>();
            AbscenceDB demande = appli.Base.Table<AbscenceDB>().Single(a => !a.EstSynchronise);
            Assert.Equal((lundi, FinJournee, lundi.AddDays(3), RepriseMatin), (demande.DateDebut, demande.MomentDebut, demande.DateFin, demande.MomentFin));
            Assert.Equal((1.5, 0.5, 0.0, 0.0), (demande.nbCongeAnnuel, demande.nbJRTT, demande.nbSansSolde, demande.nbCongeExceptionnel));
            Assert.Equal((Mail, "julien.martin@melrirel.example", "Vacances"), (demande.typeReponse, demande.TextSaisi, demande.CommentaireLibre));
            List<AbscenceDB> lignes = await Lignes<AbscenceDB>(appli, liste, 0);
            AbscenceDB ligne = Assert.Single(lignes, l => l.Id == demande.Id);
            // A saved but unsent request is Wheat, and saving alone posts nothing to the server.
            Assert.Equal(Color.Wheat, (await Couleurs(appli, liste, 0, new[] { ligne })).Single());
            Assert.Equal(0, appli.Requetes("POST /DemandeAbsence"));
        }

        [Fact]
        public async Task ModifierOuSupprimerUneDemandeNonEnvoyee()
        {
            await using Appli appli = new Appli();
            // The database is seeded between Preparer and Lancer, so a bare Appli is used here
            // instead of Demarrer; the seeded rows get Ids 1 and 2.
            DateTime lundi = await DemarrerAvec(appli, 2);
            AbscencesPage liste = await OuvrirAbsences(appli);
            List<AbscenceDB> lignes = await Lignes<AbscenceDB>(appli, liste, 0);

            await appli.TaperLigne(Liste(liste, 0), lignes.Single(l => l.Id == 1));
            AbscencePage page = await appli.Page<AbscencePage>();
            // Row 1 was seeded with nbCongeAnnuel 2 over a 2-day span, so both values read 2.
            Assert.Equal((2.0, 2.0), (Vm(page).NombreJrsAbscence, Vm(page).CongePaye));
            await Repartir(appli, page, 0.5, 1.5, 0, 0);
            await Enregistrer(appli, page);
            await appli.Page<AbscencesPage>();
            lignes = await Lignes<AbscenceDB>(appli, liste, 0);
            AbscenceDB modifiee = appli.Base.Get<AbscenceDB>(1);
            Assert.Equal((0.5, 1.5, false), (modifiee.nbCongeAnnuel, modifiee.nbJRTT, modifiee.EstSynchronise));
            // Four rows means the two server copies plus the two seeded rows, so editing updated
            // row 1 in place rather than inserting a new one.
            Assert.Equal(4, appli.Base.Table<AbscenceDB>().Count());
            Assert.Equal(1.5, lignes.Single(l => l.Id == 1).nbJRTT);

            // Deletion takes effect only after the confirmation alert is answered.
            await appli.Menu(Liste(liste, 0), lignes.Single(l => l.Id == 2), "Supprimer");
            await appli.Alerte("Supprimer cette demande?");
            lignes = await Lignes<AbscenceDB>(appli, liste, 0);
            Assert.DoesNotContain(lignes, l => l.Id == 2);
            Assert.Null(appli.Base.Find<AbscenceDB>(2));

            // A request already sent stays.
            AbscenceDB envoyee = lignes.First(l => l.EstSynchronise);
            await appli.Menu(Liste(liste, 0), envoyee, "Supprimer");
            await appli.Alerte("Suppréssion impossible car cette demande est synchronisée");
            Assert.NotNull(appli.Base.Find<AbscenceDB>(envoyee.Id));
            Assert.Equal(0, appli.Requetes("POST /DemandeAbsence"));
        }

        [Fact]
        public async Task EnvoyerUneDemande_ParLeMenuDeLaLigne()
        {
            await using Appli appli = new Appli();
            DateTime lundi = await DemarrerAvec(appli, 1);
            AbscencesPage liste = await OuvrirAbsences(appli);
            AbscenceDB ligne = (await Lignes<AbscenceDB>(appli, liste, 0)).Single(l => l.Id == 1);

            // Without network, it stays unsent.
            Connectivity.NetworkAccess = NetworkAccess.None;
            await appli.Menu(Liste(liste, 0), ligne, "Synchroniser");
            await appli.Alerte("Pas de connexion internet");
            Assert.False(appli.Base.Get<AbscenceDB>(1).EstSynchronise);

            Connectivity.NetworkAccess = NetworkAccess.Internet;
            await appli.Menu(Liste(liste, 0), ligne, "Synchroniser");
            await appli.Alerte("Synchronisation éffectuée");
            ligne = (await Lignes<AbscenceDB>(appli, liste, 0)).Single(l => l.Id == 1);
            Assert.True(appli.Base.Get<AbscenceDB>(1).EstSynchronise);
            // After sending, the request is synchronised but not yet handled, so it turns Yellow.
            Assert.Equal(Color.Yellow, (await Couleurs(appli, liste, 0, new[] { ligne })).Single());
            JsonObject recue = Assert.Single(Recues(appli));
            // Dates are sent in the Jour format and moments as labels, 2 as "Fin de journée" and 3
            // as "Reprise au matin"; the server rejects moments outside its MomentsAbsence.
            Assert.Equal((Jour(lundi), "Fin de journée", Jour(lundi.AddDays(3)), "Reprise au matin"),
                ((string)recue["DateDebut"], (string)recue["MomentDebut"], (string)recue["DateFin"], (string)recue["MomentFin"]));
            Assert.Equal((2.0, Papier, "Congés"), ((double)recue["nbCongeAnnuel"], (int)recue["typeReponse"], (string)recue["CommentaireLibre"]));

            // Sent once only.
            await appli.Menu(Liste(liste, 0), ligne, "Synchroniser");
            await appli.Alerte("Demande déjà synchronisée");
            // A third tap only alerts, so the POST count stays at one.
            Assert.Equal(1, appli.Requetes("POST /DemandeAbsence"));
        }

        [Fact]
        public async Task EnvoyerTout_ParLaBarreDOutils()
        {
            await using Appli appli = new Appli();
            DateTime lundi = await DemarrerAvec(appli, 2);
            AbscencesPage liste = await OuvrirAbsences(appli);

            // The toolbar command sends every unsent request in a single POST; both seeded dates
            // arrive while the request count is 1.
            await appli.Taper("Synchroniser");
            await appli.Alerte("Synchroniser les heures?");
            await appli.Requete("POST /DemandeAbsence");
            List<AbscenceDB> lignes = await Lignes<AbscenceDB>(appli, liste, 0);

            Assert.Equal(new[] { Jour(lundi), Jour(lundi.AddDays(7)) }, Recues(appli).Select(d => (string)d["DateDebut"]));
            Assert.Equal(1, appli.Requetes("POST /DemandeAbsence"));
            Assert.True(appli.Base.Table<AbscenceDB>().ToList().All(a => a.EstSynchronise));
            // Ids 1 and 2 pick out the two seeded rows, which leaves out the server copies.
            Assert.Equal(new[] { Color.Yellow, Color.Yellow }, await Couleurs(appli, liste, 0, lignes.Where(l => l.Id <= 2)));
        }

        [Fact]
        public async Task RafraichirDepuisLaSociete_RemplaceLesCopiesEnvoyees()
        {
            await using Appli appli = new Appli();
            DateTime lundi = await DemarrerAvec(appli, 1);
            AbscencesPage liste = await OuvrirAbsences(appli);
            DateTime nouveauJour = DateTime.Today.AddDays(1);
            // Moves to the first weekday after today, because the absence-day list hides weekends.
            while (!EstEnSemaine(nouveauJour))
                nouveauJour = nouveauJour.AddDays(1);
            // The server handles requests on other threads and logs under the same lock, so its
            // state is changed under Verrou: the status-3 request becomes 4, and a copy of the
            // first absence day is added on the new date.
            lock (appli.Donnees.Verrou)
            {
                // The validated request is cancelled, and a new absence day is given.
                appli.Donnees.DemandesComptes[Compte].Single(d => (int)d["Statut"] == 3)["Statut"] = 4;
                JsonObject jour = (JsonObject)appli.Donnees.AbsencesComptes[Compte][0].DeepClone();
                jour["Date"] = Jour(nouveauJour);
                appli.Donnees.AbsencesComptes[Compte].Add(jour);
            }
            // Counts are taken before the refresh so the check can prove exactly one more call to
            // each endpoint.
            int demandes = appli.Requetes("GET /DemandeAbsence"), journees = appli.Requetes("GET /Journee");

            // One pull-to-refresh on tab 0 fetches both the requests and the work days.
            await appli.Rafraichir(Liste(liste, 0));

            Assert.Equal((demandes + 1, journees + 1), (appli.Requetes("GET /DemandeAbsence"), appli.Requetes("GET /Journee")));
            // Server copies are replaced: +10 now has status 4, while the unsent seeded row keeps
            // status 0 and stays unsynchronised; both sides are ordered by date before comparing.
            Assert.Equal(new[] { (-20, 2, true), (10, 4, true), ((lundi - DateTime.Today).Days, 0, false) }.OrderBy(d => d.Item1),
                appli.Base.Table<AbscenceDB>().ToList().OrderBy(a => a.DateDebut).Select(a => ((a.DateDebut - DateTime.Today).Days, a.Statut, a.EstSynchronise)));
            List<AbscenceDB> lignes = await Lignes<AbscenceDB>(appli, liste, 0);
            Assert.Equal(Color.Orange, (await Couleurs(appli, liste, 0, lignes.Where(l => l.DateDebut == DateTime.Today.AddDays(10)))).Single());
            Assert.Contains(nouveauJour, (await Lignes<JourneeAbsenceDB>(appli, liste, 1)).Select(j => j.Date));
        }

        [Fact]
        public async Task NombreDeJours_SansWeekEndNiFerie_DemiJourneesAuxDeuxBouts()
        {
            await using Appli appli = new Appli();
            // Preparing without launching lets the server's holidays change before the app loads
            // its calendar.
            await appli.Preparer(Compte, true);
            // A holiday of the stand-in on a weekday of the next months; when there is none (as in
            // February 2027: 05-01 and 05-08 are Saturdays), one is added before the app loads the calendar.
            DateTime ferie = Enumerable.Range(1, 110).Select(i => DateTime.Today.AddDays(i))
                .FirstOrDefault(j => EstEnSemaine(j) && appli.Donnees.JoursFeries.Contains(j.ToString("MM-dd")));
            if (ferie == default)
            {
                // The first Wednesday 14 to 20 days ahead, so it is a weekday and lies within the
                // calendar's reach.
                ferie = Enumerable.Range(14, 7).Select(i => DateTime.Today.AddDays(i)).First(j => j.DayOfWeek == DayOfWeek.Wednesday);
                lock (appli.Donnees.Verrou)
                    appli.Donnees.JoursFeries.Add(ferie.ToString("MM-dd"));
            }
            await appli.Lancer(true);
            // The working days around it, as the app's calendar has them.
            List<DateTime> ouvres = appli.Base.Table<CalendrierJourneeTravailDB>().ToList()
                .Where(j => j.typeJourneeAngenda == 0 && EstEnSemaine(j.Date)).Select(j => j.Date).OrderBy(j => j).ToList();
            DateTime veille = ouvres.Last(j => j < ferie), lendemain = ouvres.First(j => j > ferie);
            DateTime lundi = LundiSansFerie(appli);
            await OuvrirAbsences(appli);
            AbscencePage page = await Nouveau(appli);

            // Worked counts: a Friday afternoon off (0.5) plus a Monday morning off (0.5) is 1;
            // Thursday evening to a Tuesday-morning return is Friday plus Monday, 2; around the
            // holiday, half of veille plus half of lendemain is 1, and dropping one half gives
            // 0.5.
            var cas = new (string quoi, DateTime debut, int momentDebut, DateTime fin, int momentFin, double jours)[]
            {
                ("ven. après-midi, lun. matin", lundi.AddDays(-3), FinMatinee, lundi, RepriseApresMidi, 1),
                ("jeu. soir, mar. matin", lundi.AddDays(-4), FinJournee, lundi.AddDays(1), RepriseMatin, 2),
                ("jeu. après-midi, lun. matin", lundi.AddDays(-4), FinMatinee, lundi, RepriseApresMidi, 2),
                ("férié " + ferie.ToString("dd/MM") + ": veille après-midi, lendemain matin", veille, FinMatinee, lendemain, RepriseApresMidi, 1),
                ("férié: veille au soir, lendemain matin", veille, FinJournee, lendemain, RepriseApresMidi, 0.5),
                ("férié: veille après-midi, lendemain reprise au matin", veille, FinMatinee, lendemain, RepriseMatin, 0.5),
            };
            // Mismatches are collected rather than asserted one by one, so a single run reports
            // every failing case.
            List<string> ecarts = new List<string>();
            foreach (var c in cas)
            {
                await Periode(appli, page, c.debut, c.momentDebut, c.fin, c.momentFin);
                double jours = await appli.SurFil(() => Vm(page).NombreJrsAbscence);
                if (jours != c.jours)
                    ecarts.Add(c.quoi + ": " + jours + " au lieu de " + c.jours);
            }
            Assert.Empty(ecarts);
        }

        [Fact]
        public async Task Enregistrer_ChaqueControleDansSonOrdre()
        {
            await using Appli appli = await Appli.Demarrer(Compte);
            await OuvrirAbsences(appli);
            DateTime lundi = LundiSansFerie(appli);
            AbscencePage page = await Nouveau(appli);

            // Each refusal must show its alert, keep the form open and store nothing unsent.
            async Task Refus(string message)
            {
                await Enregistrer(appli, page);
                await appli.Alerte(message);
                Assert.Same(page, appli.PageAffichee);
                Assert.Equal(0, appli.Base.Table<AbscenceDB>().Count(a => !a.EstSynchronise));
            }

            // The order of checks is: start moment, return moment, zero days, a distribution above
            // the total, answer mode, empty mail, empty phone, and last a distribution that does
            // not equal the total.
            await Refus("Selectionner un moment de la journée pour le debut");
            await appli.SurFil(() => Choisir(Pickers(page)[0], FinJournee));
            await Refus("Selectionner un moment de la journée pour le retour");
            // Same day, evening to morning: nothing.
            await Periode(appli, page, lundi, FinJournee, lundi, RepriseMatin);
            // Monday evening to a Monday-morning return covers no time, so the count is 0.
            await Refus("Nombre de jour d'abscence égale à 0");
            await Periode(appli, page, lundi, FinJournee, lundi.AddDays(3), RepriseMatin);
            await Repartir(appli, page, 2, 0.5, 0, 0);
            // 2 plus 0.5 is 2.5, more than the 2 days, which is refused early; in contrast, 1
            // below the total gets past this check and fails only at the end.
            await Refus("Nombre de jour posé non-valide");
            await Repartir(appli, page, 1, 0, 0, 0);
            await Refus("Selectionner un mode reponse");
            await ModeReponse(appli, page, Mail);
            // The entry is cleared explicitly because choosing the mode may fill it in.
            await appli.Saisir("Mobile_Ou_Mail", "");
            await Refus("Veuillez saisir une adresse email");
            await ModeReponse(appli, page, Sms);
            await appli.Saisir("Mobile_Ou_Mail", "");
            await Refus("Veuillez saisir un numero de téléphone");
            await ModeReponse(appli, page, Papier);
            await Refus("le nombre de jour reparti n'est pas égale au nombre de jour d'absence prévu");
        }

        // ---- Helpers ----

        static async Task<AbscencesPage> OuvrirAbsences(Appli appli)
        {
            await appli.TaperTuile(2);
            return await appli.Page<AbscencesPage>();
        }

        static async Task<AbscencePage> Nouveau(Appli appli)
        {
            await appli.Taper("Nouveau");
            return await appli.Page<AbscencePage>();
        }

        /// <summary>
        /// The app started on TEL-0001 with unsent requests already stored (Ids 1, 2...), a week
        /// apart from the Monday returned: Monday evening to Thursday morning, two days of paid
        /// leave, answered on paper.
        /// </summary>
        static async Task<DateTime> DemarrerAvec(Appli appli, int nombre)
        {
            await appli.Preparer(Compte, true);
            DateTime lundi = LundiSansFerie(appli);
            // The table is created before inserting because the app has not been launched yet; the
            // inserted rows keep the default status and are unsynchronised.
            appli.Base.CreateTable<AbscenceDB>();
            for (int i = 0; i < nombre; i++)
            {
                appli.Base.Insert(new AbscenceDB
                {
                    DateDebut = lundi.AddDays(7 * i), MomentDebut = FinJournee, DateFin = lundi.AddDays(7 * i + 3), MomentFin = RepriseMatin,
                    nbCongeAnnuel = 2, typeReponse = Papier, CommentaireLibre = "Congés"
                });
            }
            await appli.Lancer(true);
            return lundi;
        }

        static AbscenceViewModel Vm(AbscencePage page) => (AbscenceViewModel)page.BindingContext;

        static bool EstEnSemaine(DateTime jour) => jour.DayOfWeek != DayOfWeek.Saturday && jour.DayOfWeek != DayOfWeek.Sunday;

        /// <summary>
        /// The same format as the dates the server stores and returns, with no fraction and no time
        /// zone.
        /// </summary>
        static string Jour(DateTime jour) => jour.ToString("yyyy-MM-dd'T'HH:mm:ss");

        /// <summary>
        /// The first Monday a week ahead such that, from the Thursday before to the Friday two
        /// weeks after, no day is a holiday of the stand-in.
        /// </summary>
        static DateTime LundiSansFerie(Appli appli)
        {
            DateTime lundi = DateTime.Today.AddDays(7);
            // Offsets -4 to 11 cover the Thursday before to the Friday of the week after next; the
            // Monday is pushed forward until none of those days is a holiday.
            while (lundi.DayOfWeek != DayOfWeek.Monday || Enumerable.Range(-4, 16).Any(i => appli.Donnees.JoursFeries.Contains(lundi.AddDays(i).ToString("MM-dd"))))
                lundi = lundi.AddDays(1);
            return lundi;
        }

        /// <summary>
        /// Tab 0 holds the requests and tab 1 the absence days; each tab has exactly one ListView.
        /// </summary>
        static ListView Liste(AbscencesPage page, int onglet) => page.Children[onglet].Descendants().OfType<ListView>().Single();

        static Task<List<T>> Lignes<T>(Appli appli, AbscencesPage page, int onglet) =>
            appli.SurFil(() => Liste(page, onglet).ItemsSource.Cast<T>().ToList());

        /// <summary>The labels of the rows that show the items, as the list's template binds them.</summary>
        static Task<List<List<Label>>> Cellules<T>(Appli appli, AbscencesPage page, int onglet, IEnumerable<T> items) => appli.SurFil(() =>
            items.Select(item =>
            {
                ListView liste = Liste(page, onglet);
                // The row is built fresh from the list's template and bound to the item, so its
                // colours and texts come from the same bindings the list uses.
                ViewCell cellule = (ViewCell)liste.ItemTemplate.CreateContent();
                cellule.Parent = liste;
                cellule.BindingContext = item;
                return ((Grid)cellule.View).Children.OfType<Label>().ToList();
            }).ToList());

        /// <summary>
        /// The first label's background is taken as the row colour.
        /// </summary>
        static async Task<List<Color>> Couleurs<T>(Appli appli, AbscencesPage page, int onglet, IEnumerable<T> items) =>
            (await Cellules(appli, page, onglet, items)).Select(l => l[0].BackgroundColor).ToList();

        static async Task<List<string>> Textes<T>(Appli appli, AbscencesPage page, int onglet, IEnumerable<T> items, int colonne) =>
            (await Cellules(appli, page, onglet, items)).Select(l => l[colonne].Text).ToList();

        static List<JsonObject> Recues(Appli appli)
        {
            // The server thread writes this dictionary, so it is read under the lock and copied;
            // an account that never posted gives an empty list.
            lock (appli.Donnees.Verrou)
                return appli.Donnees.DemandesAbsence.TryGetValue(Compte, out List<JsonObject> recues) ? recues.ToList() : new List<JsonObject>();
        }

        // AbscencePage: the moment pickers (0, 1), the four leave pickers (2 to 5), the answer mode (6).
        static List<Picker> Pickers(AbscencePage page) => page.Descendants().OfType<Picker>().ToList();

        /// <summary>
        /// Picks by Choix.Id rather than by position; an id that is not there gives index -1, which
        /// leaves nothing selected.
        /// </summary>
        static void Choisir(Picker picker, int id) =>
            picker.SelectedIndex = picker.ItemsSource.Cast<Choix>().ToList().FindIndex(c => c.Id == id);

        static Task Periode(Appli appli, AbscencePage page, DateTime debut, int momentDebut, DateTime fin, int momentFin) => appli.SurFil(() =>
        {
            List<DatePicker> dates = page.Descendants().OfType<DatePicker>().ToList();
            // The start date and moment are set before the end date and moment.
            dates[0].Date = debut;
            Choisir(Pickers(page)[0], momentDebut);
            dates[1].Date = fin;
            Choisir(Pickers(page)[1], momentFin);
        });

        static Task Repartir(Appli appli, AbscencePage page, params double[] jours) => appli.SurFil(() =>
        {
            for (int i = 0; i < 4; i++)
            {
                Picker picker = Pickers(page)[2 + i];
                // IndexOf compares the boxed doubles, so each value must appear exactly in the
                // picker's list, otherwise the selection becomes -1.
                picker.SelectedIndex = picker.ItemsSource.IndexOf(jours[i]);
            }
        });

        static Task ModeReponse(Appli appli, AbscencePage page, int id) => appli.SurFil(() => Choisir(Pickers(page)[6], id));

        /// <summary>
        /// The save action is the page's only ImageButton.
        /// </summary>
        static Task Enregistrer(Appli appli, AbscencePage page) => appli.Taper(page.Descendants().OfType<ImageButton>().Single());
    }
}
