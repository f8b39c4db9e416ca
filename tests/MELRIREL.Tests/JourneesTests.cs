/*
 * Drives the work-day screens end to end through the Appli test host: the stored-days tab, the
 * days-to-enter tab, the TEAM and Interim entry pages and the town search popup. Each test starts
 * an app for a phone account and seeds data in one of two places: local rows through Stocker or
 * JourneeLocale, or server data in appli.Donnees under its Verrou lock. It then acts through
 * helpers that change controls on the main thread via SurFil. Outcomes are read back from the
 * local tables, from what the server received (Recus) and from request counts. Dates come from
 * JoursOuvres, so they move with today and skip weekends and the server's holidays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using MELRIREL.Serveur;
using MELRIREL.TABLES;
using MELRIREL.VIEWS;
using Xamarin.Forms;
using Xunit;

namespace MELRIREL.Tests
{
    /// <summary>
    /// Work days: JourneesTravailPage, the entry pages JourneeTravailPage (TEAM, TEL-0001) and
    /// JourneeTravailInterimPage (Interim, TEL-0002), the town popup. Dates are counted from today, as the
    /// server's calendar is.
    /// </summary>
    public class JourneesTests
    {
        /// <summary>
        /// The test draws two server days (not valid, then valid) and one local unsent day of type
        /// 3. The server days total 08:30 (5 h + 3 h 30). The local day totals 08:55 because type 3
        /// adds 15 + 10 loading minutes.
        /// </summary>
        [Fact]
        public async Task VoirMesJournees_JoursStockesColoresSelonLeurEtat_EtJoursASaisirComptes()
        {
            await using Appli appli = new Appli();
            // The server days are seeded between Preparer and Lancer, so they are already there
            // when the app starts and loads them.
            await appli.Preparer("TEL-0001", true);
            List<DateTime> jours = JoursOuvres(appli);
            lock (appli.Donnees.Verrou)
                appli.Donnees.Journees["TEL-0001"] = new List<JsonObject> { JourneeServeur(jours[0], false), JourneeServeur(jours[1], true) };
            await appli.Lancer(true);
            // The local day goes straight into the table after start; the list is opened only
            // afterwards, so it reads this row.
            appli.Base.Insert(JourneeLocale(appli, jours[2], 3, false));
            JourneesTravailPage page = await OuvrirJournees(appli);

            // The date cell's colour and the total cell of each row, as drawn.
            var lignes = await appli.SurFil(() => Lignes(Liste(page, 0)).Select(j =>
            {
                // Each row is rendered by hand from the list's ItemTemplate. Setting Parent and
                // BindingContext lets the cell's bindings resolve as they do on screen, so the
                // colour and text read here are the converted values.
                ViewCell cellule = (ViewCell)Liste(page, 0).ItemTemplate.CreateContent();
                cellule.Parent = Liste(page, 0);
                cellule.BindingContext = j;
                IList<View> cases = ((Grid)cellule.View).Children;
                return (j.Date, ((Label)cases[0]).BackgroundColor, ((Label)cases[5]).Text);
            }).ToList());
            // The not-valid server day is drawn green, the valid one yellow and the local unsent
            // day wheat.
            Assert.Equal(new[] { (jours[0], Color.FromRgb(0, 147, 86), "08:30"), (jours[1], Color.Yellow, "08:30"), (jours[2], Color.Wheat, "08:55") }, lignes);
            // Only the local unsent day counts; neither server day is counted as waiting.
            Assert.Equal("1 jour(s) à synchroniser", Libelle(page, 0, "jour(s) à synchroniser"));
            List<DateTime> aSaisir = Dates(Liste(page, 1));
            // No stored date may be offered again in the days-to-enter tab, and that tab's counter
            // must equal its row count.
            Assert.Empty(aSaisir.Intersect(jours.Take(3)));
            Assert.Equal(aSaisir.Count + " jour(s) à saisir", Libelle(page, 1, "jour(s) à saisir"));
        }

        [Fact]
        public async Task SaisirUneJournee_Team_SamediRefuseExclu_PuisJourneeAvecChargementsStockee()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            // The company's calendar has a worked Saturday, and nothing to enter before it.
            DateTime samedi = DateMin().AddDays(((int)DayOfWeek.Saturday - (int)DateMin().DayOfWeek + 7) % 7);
            // Every calendar day up to that Saturday is made invalid except the Saturday, so the
            // Saturday is the only earlier day the app can ask about.
            foreach (CalendrierJourneeTravailDB jour in appli.Base.Table<CalendrierJourneeTravailDB>().ToList().Where(c => c.Date >= DateMin() && c.Date <= samedi))
            {
                jour.Valide = jour.Date == samedi;
                appli.Base.Update(jour);
            }
            // JoursOuvres skips weekends, so the first valid day from the Saturday on is a weekday
            // after it; that is the date the new entry is expected to get.
            DateTime lundi = JoursOuvres(appli, samedi)[0];

            // The answer is queued before the page opens, because opening it asks at once about
            // the Saturday; answering No puts the Saturday among the excluded days.
            appli.Repondre("Non");
            await Nouvelle<JourneeTravailPage>(appli);
            Assert.Equal("Avez vous travaillé le " + samedi.ToString("dddd d MMMM yyyy"), (await appli.Alerte("Avez vous travaillé")).Message);
            Assert.Equal(new[] { samedi }, JoursExclus(appli));
            // The exclusion is stored once, already marked as sent, since the server received it.
            Assert.Equal((samedi, true), appli.Base.Table<JoursExluDB>().ToList().Select(j => (j.Jours, j.Synchronise)).Single());

            await JourneeDeChauffeurPL(appli);
            await Choisir(appli, Vehicule, "ST00101");
            await ChoisirVille(appli, "montr", "Montreuil (93100)");
            await ChargementDechargement(appli, "StpTempsMatin", 15, "LstUnit1", "Tonne", 2, "Sable");
            await ChargementDechargement(appli, "StpTempsSoir", 10, "LstUnit3", "Palette", 4, "Retour dépôt");
            await Enregistrer(appli);

            // Saving leaves the entry page and returns to the list.
            JourneesTravailPage liste = await appli.Page<JourneesTravailPage>();
            JourneeTravailDB j = appli.Base.Table<JourneeTravailDB>().Single();
            // These values hold as asserted here: type 3 for Chauffeur PL, town id 4 for
            // Montreuil, unit ids 1 and 3 for Tonne and Palette.
            Assert.Equal((lundi, 3, IdDossier(appli, "ST00101"), 4, false), (j.Date, j.TypeEmploi, j.IdDossier, j.IdVille, j.EstSynchronise));
            Assert.Equal((H(7, 30), H(12, 30), H(13, 30), H(17), true), (j.DebutMatin, j.FinMatin, j.DebutAprem, j.FinAprem, j.PauseRepas));
            Assert.Equal((15, 1, 2.0, "Sable", 10, 3, 4.0, "Retour dépôt"), (j.TempsAdditionnelMatin, j.IdUniteChargementMatin, j.QuantiteChargementMatin,
                j.CommentaireChargementMatin, j.TempsAdditionnelSoir, j.IdUniteChargementSoir, j.QuantiteChargementSoir, j.CommentaireChargementSoir));
            Assert.Equal(new[] { lundi }, Dates(Liste(liste, 0)));
            // Saving only stores the day; nothing is posted to the server.
            Assert.Equal(0, appli.Requetes("POST /Journee"));
        }

        [Fact]
        public async Task SaisirUneJournee_Interim_AvecConduite_StockeeNonEnvoyee()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0002");
            JourneeTravailInterimPage page = await Nouvelle<JourneeTravailInterimPage>(appli);
            // The Interim page offers only the three Interim statuses, in this order.
            Assert.Equal(new[] { "Intérim sans conduite", "Intérim avec conduite", "Intérim directement sur chantier" }, Statut(page).Items);
            await Choisir(appli, Statut, "Intérim avec conduite");
            await Choisir(appli, Vehicule, "ST00103");
            await ChoisirVille(appli, "vinc", "Vincennes (94300)");
            await Basculer(appli, "J’ai travaillé le matin", true);
            await Heure(appli, "Heure de départ de l'entreprise*", H(7));
            // The start of the morning moves the end of the drive, and its total.
            await Heure(appli, "Début premier client*", H(7, 45));
            // A drive from 07:00 to 07:45 gives 00:45 in the last time picker of the drive row's
            // grid.
            Assert.Equal(H(0, 45), ((Grid)Voisin<TimePicker>(page, "conduites").Parent).Children.OfType<TimePicker>().Last().Time);
            // This arrival time, set after the first client's start, is the one stored both as the
            // drive's end and as the morning's start.
            await Heure(appli, "Heure d'arrivée 1er client*", H(7, 30));
            // With the meal switch on, the morning ends at 12:30 and the afternoon starts at 13:30
            // without either being typed, as the stored row shows.
            await Basculer(appli, "De 12h30 à 13h30", true);
            await Basculer(appli, "J’ai travaillé l’après-midi", true);
            await Heure(appli, "Fin dernier client*", H(16, 30));
            await Heure(appli, "Heure d'arrivée dans l'entreprise*", H(17));
            await Enregistrer(appli);

            JourneesTravailPage liste = await appli.Page<JourneesTravailPage>();
            JourneeTravailDB j = appli.Base.Table<JourneeTravailDB>().Single();
            // 7 is the type stored for Intérim avec conduite, and 5 is the town id of Vincennes.
            Assert.Equal((JoursOuvres(appli)[0], 7, IdDossier(appli, "ST00103"), 5, false), (j.Date, j.TypeEmploi, j.IdDossier, j.IdVille, j.EstSynchronise));
            Assert.Equal((H(7), H(7, 30), H(7, 30), H(12, 30)), (j.DebutConduiteMatin, j.FinConduiteMatin, j.DebutMatin, j.FinMatin));
            // The evening drive runs from the last client's end to the arrival at the company.
            Assert.Equal((H(13, 30), H(16, 30), H(16, 30), H(17)), (j.DebutAprem, j.FinAprem, j.DebutConduiteSoir, j.FinConduiteSoir));
            Assert.Equal("1 jour(s) à synchroniser", Libelle(liste, 0, "jour(s) à synchroniser"));
            Assert.Equal(0, appli.Requetes("POST /Journee"));
        }

        [Fact]
        public async Task SaisirUneJournee_TypeDeSalarieInconnu_AlerteSurLaListe()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0002");
            // Changing Ctyp to a value that matches no entry page must leave the user on the list
            // with an alert.
            InscriptionPortableDB compte = appli.Base.Table<InscriptionPortableDB>().Single();
            compte.Ctyp = "Stagiaire";
            appli.Base.Update(compte);

            await OuvrirJournees(appli);
            await appli.Taper("Nouveau");
            await appli.Alerte("Type salarié non-trouvé, contacter l'entreprise");
            Assert.IsType<JourneesTravailPage>(appli.PageAffichee);
        }

        /// <summary>
        /// Runs once per entry page: TEL-0001 with type 3 on the TEAM page, and TEL-0002 with type
        /// 7 on the Interim page.
        /// </summary>
        [Theory]
        [InlineData("TEL-0001", 3, typeof(JourneeTravailPage))]
        [InlineData("TEL-0002", 7, typeof(JourneeTravailInterimPage))]
        public async Task ModifierUneJournee_NonEnvoyeeSeModifie_EnvoyeeEnLectureSeule(string compte, int type, Type typePage)
        {
            await using Appli appli = await Appli.Demarrer(compte);
            // Stores one unsent day, then one sent day, both of the account's type, on the first
            // two valid days.
            Stocker(appli, (type, false), (type, true));
            JourneeTravailDB saisie = appli.Base.Table<JourneeTravailDB>().First(j => !j.EstSynchronise);
            JourneesTravailPage liste = await OuvrirJournees(appli);

            // The first row is expected to be the unsent day stored on the earlier date.
            await appli.TaperLigne(Liste(liste, 0), Lignes(Liste(liste, 0))[0]);
            Assert.Equal(type, ((TypeEmploiDB)Statut(await Ecran(appli, typePage)).SelectedItem).Id);
            await Heure(appli, "Fin dernier client*", H(16, 30));
            // A comment typed beside the end time is stored as commentaireFinAprem.
            await appli.SurFil(() => Voisin<Entry>(appli.PageAffichee, "Fin dernier client*").Text = "Départ anticipé");
            await Enregistrer(appli);
            await appli.Page<JourneesTravailPage>();
            JourneeTravailDB j = appli.Base.Get<JourneeTravailDB>(saisie.Id);
            // Fields the edit did not touch must keep their stored values, and the edited day
            // stays unsent.
            Assert.Equal((H(16, 30), "Départ anticipé", false, type, saisie.IdDossier, saisie.IdVille, saisie.TempsAdditionnelMatin, saisie.IdUniteChargementMatin),
                (j.FinAprem, j.commentaireFinAprem, j.EstSynchronise, j.TypeEmploi, j.IdDossier, j.IdVille, j.TempsAdditionnelMatin, j.IdUniteChargementMatin));

            await appli.TaperLigne(Liste(liste, 0), Lignes(Liste(liste, 0))[1]);
            // A sent day opens read-only: its save button is disabled.
            Assert.False(BoutonEnregistrer(await Ecran(appli, typePage)).IsEnabled);
        }

        [Fact]
        public async Task EnvoyerUneJournee_ParSonMenu_EnvoieCelleLaSeuleEtLaMarqueEnvoyee()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            List<DateTime> jours = Stocker(appli, (3, false), (4, false));
            JourneesTravailPage page = await OuvrirJournees(appli);

            // The row's context menu sends this day alone. It first asks for a confirmation, then
            // shows a success alert.
            await appli.Menu(Liste(page, 0), Lignes(Liste(page, 0))[0], "Synchroniser");
            await appli.Alerte("Synchroniser cette journée de travail?");
            await appli.Alerte("Synchronisation éffectuée");

            JsonObject recue = Journees(appli).Single();
            JsonNode chargement = recue["informationChargementsMatin"][0];
            // The server received exactly one day, and its fields follow the stored row: the ISO
            // date, the type, the vehicle code, the town id and hours written as hh:mm:ss.
            Assert.Equal((jours[0].ToString("s"), 3, "ST00101", 4, "07:30:00", "17:00:00"), ((string)recue["Date"], (int)recue["typeJourne"],
                (string)recue["Dcod"], (int)recue["idVilleChantier"], (string)recue["HeureMatin"]["Debut"], (string)recue["HeureApresMidi"]["Fin"]));
            Assert.Equal((15, 1, 2.0, "Sable"), ((int)recue["TempsAdditionnelMatin"], (int)chargement["IdUnite"], (double)chargement["Quantite"], (string)chargement["Commentaire"]));
            // Sorted by date, only the first day is marked as sent.
            Assert.Equal(new[] { true, false }, appli.Base.Table<JourneeTravailDB>().OrderBy(j => j.Date).ToList().Select(j => j.EstSynchronise));
            // The counter changes asynchronously, so it is polled on the main thread until it
            // drops to 1.
            await AttendreSurFil(appli, () => Libelle(page, 0, "jour(s) à synchroniser") == "1 jour(s) à synchroniser", "1 jour à synchroniser");
        }

        [Fact]
        public async Task EnvoyerTout_ParLaBarreDOutils_EnvoieLesJoursNonEnvoyesEnUnEnvoi()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            List<DateTime> jours = Stocker(appli, (3, false), (4, false), (4, true));
            JourneesTravailPage page = await OuvrirJournees(appli);

            await appli.Taper("Synchroniser");
            await appli.Alerte("Synchroniser les heures?");
            await AttendreSurFil(appli, () => Libelle(page, 0, "jour(s) à synchroniser") == "0 jour(s) à synchroniser", "0 jour à synchroniser");

            // A single request carries both unsent days, in date order; the day already sent is
            // not sent again.
            Assert.Equal(1, appli.Requetes("POST /Journee"));
            Assert.Equal(new[] { jours[0].ToString("s"), jours[1].ToString("s") }, Journees(appli).Select(j => (string)j["Date"]));
            Assert.All(appli.Base.Table<JourneeTravailDB>().ToList(), j => Assert.True(j.EstSynchronise));
        }

        [Fact]
        public async Task SupprimerUneJournee_NonEnvoyeeSupprimee_EnvoyeeRefusee()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            List<DateTime> jours = Stocker(appli, (4, false), (4, true));
            JourneesTravailPage page = await OuvrirJournees(appli);

            // The first row is the unsent day; after confirmation it disappears from the list.
            await appli.Menu(Liste(page, 0), Lignes(Liste(page, 0))[0], "Supprimer");
            await appli.Alerte("Supprimer la journée?");
            await AttendreSurFil(appli, () => Lignes(Liste(page, 0)).Count == 1, "la journée supprimée de la liste");
            // The sent day, now first, is refused after the same confirmation.
            await appli.Menu(Liste(page, 0), Lignes(Liste(page, 0))[0], "Supprimer");
            await appli.Alerte("Supprimer la journée?");
            await appli.Alerte("Suppréssion impossible car la journée est synchronisée");

            Assert.Equal(new[] { jours[1] }, appli.Base.Table<JourneeTravailDB>().ToList().Select(j => j.Date));
            Assert.Equal(new[] { jours[1] }, Dates(Liste(page, 0)));
            // The deleted day's date is offered again among the days to enter.
            Assert.Contains(jours[0], Dates(Liste(page, 1)));
        }

        [Fact]
        public async Task IgnorerUnJourASaisir_ExcluEtEnvoye_NePlusPropose()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            JourneesTravailPage page = await OuvrirJournees(appli);
            List<JourneeTravailDB> aSaisir = Lignes(Liste(page, 1));
            DateTime jour = aSaisir[0].Date;

            // The first day to enter is ignored through its menu, and the confirmation message
            // names that day.
            await appli.Menu(Liste(page, 1), aSaisir[0], "Ne plus proposer");
            Assert.Equal("Ignorer le " + jour.ToString("dddd d MMMM yyyy"), (await appli.Alerte("Ignorer le")).Message);
            await AttendreSurFil(appli, () => Lignes(Liste(page, 1)).Count == aSaisir.Count - 1, "un jour à saisir de moins");

            Assert.DoesNotContain(jour, Dates(Liste(page, 1)));
            Assert.Equal((aSaisir.Count - 1) + " jour(s) à saisir", Libelle(page, 1, "jour(s) à saisir"));
            // The server receives the ignored day, and the local exclusion is stored as sent.
            Assert.Equal(new[] { jour }, JoursExclus(appli));
            Assert.Equal((jour, true), appli.Base.Table<JoursExluDB>().ToList().Select(j => (j.Jours, j.Synchronise)).Single());
        }

        [Fact]
        public async Task RafraichirDepuisLEntreprise_RemplaceLesCopiesEnvoyees_GardeLesNonEnvoyees()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            // jours[0] is stored as sent and jours[1] as unsent. The server then holds only
            // jours[2], marked sent, and excludes jours[3].
            List<DateTime> jours = Stocker(appli, (4, true), (4, false));
            JourneesTravailPage page = await OuvrirJournees(appli);
            lock (appli.Donnees.Verrou)
            {
                appli.Donnees.Journees["TEL-0001"] = new List<JsonObject> { JourneeServeur(jours[2], true) };
                appli.Donnees.JoursExclus["TEL-0001"] = new List<DateTime> { jours[3] };
            }
            // Only GET /Journee? requests are counted, so the refresh must add exactly one.
            int lectures = appli.Requetes("GET /Journee?");

            await appli.Rafraichir(Liste(page, 0));

            Assert.Equal(lectures + 1, appli.Requetes("GET /Journee?"));
            // The sent copy of jours[0], which the server no longer has, is dropped. The unsent
            // jours[1] is kept and the server's jours[2] is added.
            Assert.Equal(new[] { jours[1], jours[2] }, Dates(Liste(page, 0)));
            Assert.Contains(jours[0], Dates(Liste(page, 1)));
            // jours[0] is offered again, while the kept day, the server's day and the excluded day
            // are not.
            Assert.Empty(Dates(Liste(page, 1)).Intersect(jours.Skip(1).Take(3)));
            // The local exclusions are replaced by the server's list.
            Assert.Equal(jours[3], appli.Base.Table<JoursExluDB>().Single().Jours);
            Assert.False(Liste(page, 0).IsRefreshing);
        }

        [Fact]
        public async Task ChoisirLaVille_LaRechercheFiltre_LeChoixRemplitLaPageDeSaisie()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0002");
            JourneeTravailInterimPage page = await Nouvelle<JourneeTravailInterimPage>(appli);
            await Choisir(appli, Statut, "Intérim avec conduite");
            await appli.Taper(Voisin<Label>(page, "Villes*"));
            await appli.AttendrePopup<RechercherVille>();

            // The search matches either the town name or its postal code, regardless of case, and
            // the expected lists are alphabetical; empty text lists nothing.
            Assert.Equal(new[] { "Saint-Denis (93200)", "Saint-Maur-des-Fossés (94100)", "Saint-Ouen-sur-Seine (93400)", "Villeneuve-Saint-Georges (94190)" }, await Rechercher(appli, "SAINT"));
            Assert.Equal(new[] { "Saint-Maur-des-Fossés (94100)", "Villejuif (94800)", "Villeneuve-Saint-Georges (94190)", "Vincennes (94300)" }, await Rechercher(appli, "94"));
            Assert.Empty(await Rechercher(appli, ""));
            // Lower-case text still finds the town, which is then chosen.
            await ChoisirVille(appli, "vincennes (94", "Vincennes (94300)");
            // Choosing the town also fills the Zone label beside it.
            Assert.Equal("Z2", Voisin<Label>(page, "Zone").Text);
        }

        [Fact]
        public async Task Enregistrer_RefuseTypeManquant_FinAvantDebut_HeureHorsPlanningSansCommentaire()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            await Nouvelle<JourneeTravailPage>(appli);
            // Taps save and returns the alert text matching texte; the page stays open, so each
            // refusal can be followed by a correction.
            async Task<string> Refus(string texte)
            {
                await Enregistrer(appli);
                return (await appli.Alerte(texte)).Message;
            }

            // Refusals come in this order: no type selected, then a missing vehicle for Chauffeur
            // PL. Atelier / Bureau saves without a vehicle later on.
            Assert.Equal("Type poste non-selectionné", await Refus("non-selectionné"));
            await Choisir(appli, Statut, "Chauffeur PL");
            Assert.Equal("Véhicule non-selectionné", await Refus("non-selectionné"));
            await Choisir(appli, Statut, "Atelier / Bureau");
            await Basculer(appli, "J’ai travaillé le matin", true);
            await Basculer(appli, "De 12h30 à 13h30", true);
            await Basculer(appli, "J’ai travaillé l’après-midi", true);
            // An end at 13:00 falls before the 13:30 afternoon start set by the meal switch, so it
            // is refused.
            await Heure(appli, "Fin dernier client*", H(13));
            Assert.Equal("Heure fin dernier client non valide", await Refus("Heure fin dernier client"));
            await Heure(appli, "Fin dernier client*", H(17));
            await Heure(appli, "Début premier client*", H(7));
            // A start at 07:00 is before the planned 07:30 and is refused while no comment is
            // given.
            Assert.StartsWith("Heure de debut de matinée non valide, vous deviez commencer à: 07:30", await Refus("Heure de debut de matinée"));
            Assert.Equal(0, appli.Compter<JourneeTravailDB>());

            // With a comment beside the start time, the early time is accepted and stored together
            // with the comment.
            await appli.SurFil(() => Voisin<Entry>(appli.PageAffichee, "Début premier client*").Text = "Livraison matinale");
            await Enregistrer(appli);
            await appli.Page<JourneesTravailPage>();
            JourneeTravailDB j = appli.Base.Table<JourneeTravailDB>().Single();
            // 4 is the type stored for Atelier / Bureau.
            Assert.Equal((4, H(7), "Livraison matinale", H(17)), (j.TypeEmploi, j.DebutMatin, j.commentaireDebutMatin, j.FinAprem));
        }

        [Fact]
        public async Task TotalTravaille_CompteLesTempsDeChargementDesDemiJourneesTravaillees()
        {
            await using Appli appli = await Appli.Demarrer("TEL-0001");
            TimePicker total = Voisin<TimePicker>(await Nouvelle<JourneeTravailPage>(appli), "Travaillées");
            await JourneeDeChauffeurPL(appli);
            // 07:30 to 12:30 plus 13:30 to 17:00 gives 5 h + 3 h 30 = 08:30.
            Assert.Equal(H(8, 30), total.Time);
            await ChargementDechargement(appli, "StpTempsMatin", 15, "LstUnit1", "Tonne", 2, null);
            Assert.Equal(H(8, 45), total.Time);
            await ChargementDechargement(appli, "StpTempsSoir", 10, "LstUnit3", "Palette", 1, null);
            // 15 minutes are added for the morning and 10 for the evening, so 08:30 becomes 08:45
            // and then 08:55.
            Assert.Equal(H(8, 55), total.Time);
            await Basculer(appli, "J’ai travaillé l’après-midi", false);
            // Without the afternoon, only the morning and its loading time count: 5 h + 15 min =
            // 05:15. The evening's 10 minutes drop out with the afternoon.
            Assert.Equal(H(5, 15), total.Time);
        }

        [Fact]
        public async Task JoursASaisir_SansJoursExclusAbsentsNiDejaSaisis_DemiJourneePreremplie()
        {
            await using Appli appli = new Appli();
            await appli.Preparer("TEL-0001", true);
            List<DateTime> jours = JoursOuvres(appli);
            // Indexing from the end picks four distinct valid days. DateMin lies at least 16 days
            // back, so the range holds at least 10 weekdays before holidays are removed.
            DateTime absent = jours[^2], demiJournee = jours[^3], saisi = jours[^4], exclu = jours[^5];
            lock (appli.Donnees.Verrou)
            {
                // The data file's absences (all day, then morning) moved to weekdays.
                appli.Donnees.AbsencesComptes["TEL-0001"][0]["Date"] = OutilsJson.FormaterDate(absent);
                appli.Donnees.AbsencesComptes["TEL-0001"][1]["Date"] = OutilsJson.FormaterDate(demiJournee);
                appli.Donnees.Journees["TEL-0001"] = new List<JsonObject> { JourneeServeur(saisi, false) };
                appli.Donnees.JoursExclus["TEL-0001"] = new List<DateTime> { exclu };
            }
            await appli.Lancer(true);
            JourneesTravailPage page = await OuvrirJournees(appli);

            List<JourneeTravailDB> aSaisir = Lignes(Liste(page, 1));
            // The full-day absence, the day the server already has and the excluded day are left
            // out; every other valid day is offered, in order.
            Assert.Equal(jours.Except(new[] { absent, saisi, exclu }), aSaisir.Select(j => j.Date));
            // The morning absence leaves its day offered as an afternoon half-day.
            Assert.Equal(aSaisir.Select(j => j.Date == demiJournee ? "Demi-journée apres-midi" : "Journée complète"), aSaisir.Select(j => j.LibelleTypeJournee));
            Assert.Equal(aSaisir.Count + " jour(s) à saisir", Libelle(page, 1, "jour(s) à saisir"));
        }

        /// <summary>
        /// Builds a time of day from hours and minutes; for example, H(7, 30) is 07:30.
        /// </summary>
        static TimeSpan H(int heures, int minutes = 0) => new TimeSpan(heures, minutes, 0);

        /// <summary>The app's first day to enter: the first of the month plus NbJoursJourneeRemonte (-15).</summary>
        static DateTime DateMin() => new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddDays(-15);

        /// <summary>The valid days of the server's calendar (weekdays, not holidays), from debut (DateMin) to today.</summary>
        static List<DateTime> JoursOuvres(Appli appli, DateTime? debut = null)
        {
            // The holidays are copied under the server data's lock and compared as MM-dd, so each
            // one applies every year.
            List<string> feries;
            lock (appli.Donnees.Verrou)
                feries = appli.Donnees.JoursFeries.ToList();
            List<DateTime> jours = new List<DateTime>();
            // Both ends are inclusive: from debut, or DateMin when debut is null, up to today.
            for (DateTime jour = debut ?? DateMin(); jour <= DateTime.Today; jour = jour.AddDays(1))
            {
                if (jour.DayOfWeek != DayOfWeek.Saturday && jour.DayOfWeek != DayOfWeek.Sunday && !feries.Contains(jour.ToString("MM-dd")))
                    jours.Add(jour);
            }
            return jours;
        }

        /// <summary>A day as GET /Journee returns it: type 4, 07:30-12:30 and 13:30-17:00.</summary>
        static JsonObject JourneeServeur(DateTime date, bool valide)
        {
            JsonObject journee = new JsonObject
            {
                ["typeJourne"] = 4, ["Date"] = OutilsJson.FormaterDate(date), ["EstValide"] = valide,
                ["HeureMatin"] = new JsonObject { ["Debut"] = "07:30:00", ["Fin"] = "12:30:00" },
                ["HeureApresMidi"] = new JsonObject { ["Debut"] = "13:30:00", ["Fin"] = "17:00:00" }
            };
            OutilsJson.CompleterBlocs(journee);
            return journee;
        }

        /// <summary>A stored day: 07:30-12:30, 13:30-17:00, van ST00101, Montreuil; TEAM types load 15 and 10 min.</summary>
        static JourneeTravailDB JourneeLocale(Appli appli, DateTime date, int type, bool envoyee)
        {
            // Types 6 to 8 count as non-TEAM here and get no loading times. Types 3 and 4 get 15
            // and 10 minutes, while type 7 gets 0.
            bool team = type < 6 || type > 8;
            return new JourneeTravailDB
            {
                Date = date, TypeEmploi = type, EstSynchronise = envoyee, IdDossier = IdDossier(appli, "ST00101"), IdVille = 4,
                EstTravailMatin = true, EstTravailMidi = true, PauseRepas = true, DebutMatin = H(7, 30), FinMatin = H(12, 30), DebutAprem = H(13, 30),
                FinAprem = H(17), DebutConduiteMatin = H(7), FinConduiteMatin = H(7, 30), DebutConduiteSoir = H(17), FinConduiteSoir = H(17, 30),
                TempsAdditionnelMatin = team ? 15 : 0, IdUniteChargementMatin = team ? 1 : 0, QuantiteChargementMatin = team ? 2 : (double?)null,
                CommentaireChargementMatin = team ? "Sable" : null, TempsAdditionnelSoir = team ? 10 : 0
            };
        }

        /// <summary>Stores days of the types given, sent or not, on the first valid days; the valid days.</summary>
        static List<DateTime> Stocker(Appli appli, params (int type, bool envoyee)[] journees)
        {
            // Day i goes on the i-th valid day. The whole list is returned, so tests can also name
            // later dates that were not stored.
            List<DateTime> jours = JoursOuvres(appli);
            for (int i = 0; i < journees.Length; i++)
                appli.Base.Insert(JourneeLocale(appli, jours[i], journees[i].type, journees[i].envoyee));
            return jours;
        }

        /// <summary>
        /// Returns the vehicle's row id, looked up by its code; First throws if no row has that
        /// code.
        /// </summary>
        static int IdDossier(Appli appli, string dcod) => appli.Base.Table<DossierDB>().First(d => d.Dcod == dcod).Id;

        static List<JsonObject> Journees(Appli appli) => Recus(appli, appli.Donnees.Journees);

        static List<DateTime> JoursExclus(Appli appli) => Recus(appli, appli.Donnees.JoursExclus);

        /// <summary>
        /// Reads what the server received for this phone, under the server's lock. ToList returns a
        /// new list, so later server writes do not change it, and a phone with nothing received
        /// gives an empty list.
        /// </summary>
        static List<T> Recus<T>(Appli appli, Dictionary<string, List<T>> recus)
        {
            lock (appli.Donnees.Verrou)
                return recus.GetValueOrDefault(appli.IdPortable, new List<T>()).ToList();
        }

        static async Task<JourneesTravailPage> OuvrirJournees(Appli appli)
        {
            // Tile 3 of the main page opens the work-day list.
            await appli.TaperTuile(3);
            return await appli.Page<JourneesTravailPage>();
        }

        static async Task<T> Nouvelle<T>(Appli appli) where T : Page
        {
            // New entries start from the list's Nouveau button; T names the entry page expected
            // for the account.
            await OuvrirJournees(appli);
            await appli.Taper("Nouveau");
            return await appli.Page<T>();
        }

        static async Task<Page> Ecran(Appli appli, Type type)
        {
            // Waits on the page's runtime type, for callers that only have the page type as a Type
            // value.
            await Appli.Attendre(() => appli.PageAffichee?.GetType() == type, type.Name);
            return appli.PageAffichee;
        }

        /// <summary>The list of a tab: 0 the stored days, 1 the days to enter.</summary>
        static ListView Liste(JourneesTravailPage page, int onglet) => page.Children[onglet].Descendants().OfType<ListView>().Single();

        /// <summary>
        /// Returns the rows as the list binds them; the cast throws if ItemsSource holds another
        /// type.
        /// </summary>
        static List<JourneeTravailDB> Lignes(ListView liste) => liste.ItemsSource.Cast<JourneeTravailDB>().ToList();

        static List<DateTime> Dates(ListView liste) => Lignes(liste).Select(j => j.Date).ToList();

        /// <summary>
        /// Finds the tab's single label ending with the given text, such as the counter "3 jour(s)
        /// à saisir".
        /// </summary>
        static string Libelle(JourneesTravailPage page, int onglet, string fin) =>
            page.Children[onglet].Descendants().OfType<Label>().Single(l => l.Text != null && l.Text.EndsWith(fin)).Text;

        /// <summary>The view beside a label: in its layout, and in its row when the layout is a grid.</summary>
        static T Voisin<T>(Element racine, string libelle) where T : View
        {
            // Takes the first label with exactly this text; its parent must be a Layout<View>, or
            // the cast throws.
            Label etiquette = racine.Descendants().OfType<Label>().First(l => l.Text == libelle);
            Layout<View> parent = (Layout<View>)etiquette.Parent;
            // In a grid, only a T in the label's own row qualifies; in any other layout, the first
            // T beside the label is taken.
            return parent.Children.OfType<T>().First(v => v != (View)etiquette && (!(parent is Grid) || Grid.GetRow(v) == Grid.GetRow(etiquette)));
        }

        static Picker Statut(Page page) => page.Descendants().OfType<Picker>().Single(p => p.Title == "Mon statut*");

        static Picker Vehicule(Page page) => Voisin<Picker>(page, "Véhicule équipe*");

        /// <summary>
        /// The save button is known only by its image file, save.png.
        /// </summary>
        static ImageButton BoutonEnregistrer(Page page) =>
            page.Descendants().OfType<ImageButton>().Single(b => b.Source is FileImageSource f && f.File == "save.png");

        static Task Enregistrer(Appli appli) => appli.Taper(BoutonEnregistrer(appli.PageAffichee));

        /// <summary>Picks the item shown as the text, or else the first that holds it.</summary>
        static Task Choisir(Appli appli, Func<Page, Picker> liste, string texte) => appli.SurFil(() =>
        {
            Picker picker = liste(appli.PageAffichee);
            // An exact item match is tried first, then the first item containing the text, so a
            // code such as ST00101 still matches an item that only contains it.
            int indice = picker.Items.Contains(texte) ? picker.Items.IndexOf(texte) : picker.Items.ToList().FindIndex(i => i.Contains(texte));
            Assert.True(indice >= 0, "Absent de la liste: " + texte);
            picker.SelectedIndex = indice;
        });

        /// <summary>Type Chauffeur PL (loading blocks shown), worked all day with the 12:30-13:30 meal, until 17:00.</summary>
        static async Task JourneeDeChauffeurPL(Appli appli)
        {
            await Choisir(appli, Statut, "Chauffeur PL");
            await Basculer(appli, "J’ai travaillé le matin", true);
            await Basculer(appli, "J’ai travaillé l’après-midi", true);
            await Basculer(appli, "De 12h30 à 13h30", true);
            await Heure(appli, "Fin dernier client*", H(17));
        }

        static Task Basculer(Appli appli, string libelle, bool valeur) => appli.SurFil(() => Voisin<Switch>(appli.PageAffichee, libelle).IsToggled = valeur);

        /// <summary>
        /// IsFocused is read-only, so its key is fetched by reflection to set it the way a renderer
        /// would.
        /// </summary>
        static readonly BindablePropertyKey CleFocus = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        /// <summary>Sets the time beside the label, then leaves the picker (Unfocused), as its renderer does.</summary>
        static Task Heure(Appli appli, string libelle, TimeSpan heure) => appli.SurFil(() =>
        {
            TimePicker saisie = Voisin<TimePicker>(appli.PageAffichee, libelle);
            ((IElementController)saisie).SetValueFromRenderer(CleFocus, true);
            saisie.Time = heure;
            ((IElementController)saisie).SetValueFromRenderer(CleFocus, false);
        });

        /// <summary>Fills a loading/unloading block of JourneeTravailPage: minutes, unit, quantity, comment.</summary>
        static Task ChargementDechargement(Appli appli, string temps, int minutes, string unite, string libelleUnite, double quantite, string commentaire) => appli.SurFil(() =>
        {
            // The minutes stepper is found by name. The unit picker's row holds the quantity
            // stepper, and the block's next child after that row is the comment entry; a null
            // comment leaves the entry empty.
            appli.Element<Stepper>(temps).Value = minutes;
            Picker unites = appli.Element<Picker>(unite);
            StackLayout ligne = (StackLayout)unites.Parent, bloc = (StackLayout)ligne.Parent;
            unites.SelectedIndex = unites.Items.IndexOf(libelleUnite);
            ligne.Children.OfType<Stepper>().Single().Value = quantite;
            ((Entry)bloc.Children[bloc.Children.IndexOf(ligne) + 1]).Text = commentaire;
        });

        /// <summary>Types in the town popup; the towns it lists.</summary>
        static async Task<List<string>> Rechercher(Appli appli, string texte)
        {
            // The search text is set on the main thread, and the list is read after that call
            // returns.
            await appli.SurFil(() => appli.Popup.Descendants().OfType<SearchBar>().Single().Text = texte);
            return appli.Popup.Descendants().OfType<ListView>().Single().ItemsSource.Cast<VilleDB>().Select(v => v.LibelleCP).ToList();
        }

        /// <summary>Opens the town popup of the entry page if needed, searches, taps the one town found.</summary>
        static async Task ChoisirVille(Appli appli, string texte, string ville)
        {
            // The popup is opened only when no earlier step has already opened it.
            if (appli.Popup == null)
                await appli.Taper(Voisin<Label>(appli.PageAffichee, "Villes*"));
            await appli.AttendrePopup<RechercherVille>();
            // The search must find exactly this one town before its row is tapped.
            Assert.Equal(new[] { ville }, await Rechercher(appli, texte));
            ListView liste = appli.Popup.Descendants().OfType<ListView>().Single();
            await appli.TaperLigne(liste, liste.ItemsSource.Cast<object>().Single());
            // Tapping the row closes the popup; the test waits for it to close before reading the
            // label.
            await Appli.Attendre(() => appli.Popup == null, "la fermeture de la recherche");
            Assert.Equal(ville, Voisin<Label>(appli.PageAffichee, "Villes*").Text);
        }

        /// <summary>Waits until the condition, read on the main thread, holds.</summary>
        static async Task AttendreSurFil(Appli appli, Func<bool> condition, string quoi)
        {
            // Tries up to 400 times, 50 ms apart (about 20 s), reading the condition on the main
            // thread each time.
            for (int essai = 0; essai < 400 && !await appli.SurFil(condition); essai++)
                await Task.Delay(50);
            // Checks the condition once more, so a timeout fails with a message naming what was
            // awaited.
            Assert.True(await appli.SurFil(condition), "Attendu en vain: " + quoi);
        }
    }
}
