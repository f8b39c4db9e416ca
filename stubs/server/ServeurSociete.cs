// Stand-in for the company's REST server (NOT the real server): the 15 endpoints that the app's
// SERVICES/ServiceSynchro calls, answered from the state in DonneesServeur.
//
// The app keeps its address (http://services.example:1029) and reaches this server through the
// standard proxy setting, so requests arrive in absolute form ("GET http://services.example:1029/
// Configuration"); Kestrel routes them on their path. Errors are a non-200 status with the body
// {"errorCode": n, "errorMessage": "..."} (ENTITE/Erreur); a body that cannot be read gives 400.

using System.Text;
using System.Text.Json.Nodes;

namespace MELRIREL.Serveur
{
    /// <summary>Builds the stand-in server.</summary>
    public static class ServeurSociete
    {
        /// <summary>
        /// Builds the server bound to http://127.0.0.1:{port} (0: a free port chosen by Kestrel;
        /// after StartAsync, app.Urls holds the bound address), seeded from
        /// <paramref name="fichierDonnees"/> (default: donnees.json next to this assembly). Its
        /// state is the singleton <see cref="DonneesServeur"/> of app.Services, one per app.
        /// </summary>
        public static WebApplication Creer(int port, string fichierDonnees = null)
        {
            string dossier = Path.GetDirectoryName(typeof(ServeurSociete).Assembly.Location);
            if (string.IsNullOrEmpty(dossier))
                dossier = AppContext.BaseDirectory;
            DonneesServeur donnees = DonneesServeur.Charger(fichierDonnees ?? Path.Combine(dossier, "donnees.json"));

            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ContentRootPath = dossier,
                Args = Array.Empty<string>()
            });
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            // Messages to HR carry their files as Base64 in the body.
            builder.WebHost.ConfigureKestrel(options => options.Limits.MaxRequestBodySize = 200 * 1024 * 1024);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
            builder.Services.AddSingleton(donnees);

            WebApplication app = builder.Build();
            app.Use(Journaliser);
            MapperPoints(app, donnees);
            return app;
        }

        /// <summary>One console line per request, kept in the state's log; an unexpected failure becomes a 500 Erreur.</summary>
        private static async Task Journaliser(HttpContext contexte, Func<Task> suivant)
        {
            try
            {
                await suivant();
            }
            catch (Exception ex) when (!contexte.Response.HasStarted)
            {
                await Erreur(500, "Erreur interne: " + ex.Message).ExecuteAsync(contexte);
            }
            string ligne = $"{contexte.Request.Method} {contexte.Request.Path}{contexte.Request.QueryString}";
            DonneesServeur donnees = contexte.RequestServices.GetRequiredService<DonneesServeur>();
            lock (donnees.Verrou)
                donnees.Requetes.Add(ligne);
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ligne} -> {contexte.Response.StatusCode}");
        }

        private static void MapperPoints(WebApplication app, DonneesServeur donnees)
        {
            // 1. ConfigurationApp, with its calendar computed around today.
            app.MapGet("/Configuration", () => Json(donnees.ConfigurationDuJour(DateTime.Today)));

            // 2. Breakdown reports of a device: [Panne].
            app.MapPost("/Panne/{idPortable}", async (string idPortable, HttpRequest requete) =>
            {
                List<JsonObject> pannes = OutilsJson.Objets(await LireCorps(requete));
                if (pannes == null)
                    return CorpsIllisible();
                donnees.AjouterPannes(idPortable, pannes);
                return Results.Ok();
            });

            // 3. Registration of a device: InfoPortable, stored as sent.
            app.MapPost("/Mobile", async (HttpRequest requete) =>
            {
                JsonObject portable = await LireCorps(requete) as JsonObject;
                if (portable == null || string.IsNullOrEmpty(OutilsJson.Texte(portable["IdPortable"])))
                    return CorpsIllisible();
                donnees.EnregistrerCompte(portable);
                return Results.Ok();
            });

            // 4. Move of an account to another device: {Ancien, Nouveau}.
            app.MapPut("/Mobile", async (HttpRequest requete) =>
            {
                JsonObject corps = await LireCorps(requete) as JsonObject;
                string ancien = OutilsJson.Texte(corps?["Ancien"]?["IdPortable"]);
                string nouveau = OutilsJson.Texte(corps?["Nouveau"]?["IdPortable"]);
                if (string.IsNullOrEmpty(ancien) || string.IsNullOrEmpty(nouveau))
                    return CorpsIllisible();
                if (!donnees.DeplacerCompte(ancien, nouveau))
                    return Erreur(404, "Portable inconnu: " + ancien);
                return Results.Ok();
            });

            // 5. Links read by a device: InfoPortable with IdPortable and LiensLu [{id}].
            app.MapPost("/MettreAjourLien", async (HttpRequest requete) =>
            {
                JsonObject portable = await LireCorps(requete) as JsonObject;
                string idPortable = OutilsJson.Texte(portable?["IdPortable"]);
                List<JsonObject> liens = OutilsJson.Objets(portable?["LiensLu"]);
                if (string.IsNullOrEmpty(idPortable) || liens == null || liens.Any(l => OutilsJson.Entier(l["id"]) == null))
                    return CorpsIllisible();
                if (!donnees.MarquerLiensLus(idPortable, liens.Select(l => OutilsJson.Entier(l["id"]).Value)))
                    return Erreur(404, "Portable inconnu: " + idPortable);
                return Results.Ok();
            });

            // 6. Account search: mode 0 IdPortable, 2 telephone+"972971972"+password, 3 the same in
            //    Base64 (the login). No match: 200 with the body null.
            app.MapGet("/Mobile", (HttpRequest requete) =>
            {
                if (!int.TryParse(requete.Query["mode"], out int mode) || (mode != 0 && mode != 2 && mode != 3))
                    return Erreur(400, "Mode de recherche inconnu");
                string valeur = requete.Query["valeur"].ToString();
                if (mode == 3)
                {
                    try
                    {
                        valeur = Encoding.UTF8.GetString(Convert.FromBase64String(valeur));
                    }
                    catch (FormatException)
                    {
                        valeur = null;
                    }
                }
                JsonObject compte = string.IsNullOrEmpty(valeur) ? null : donnees.TrouverCompte(mode, valeur);
                return Json(compte);
            });

            // 7. Access check: 200 when the device's account is authorised, 403 otherwise.
            app.MapGet("/ControleAccess", (HttpRequest requete) =>
            {
                string idPortable = requete.Query["idPortable"];
                if (string.IsNullOrEmpty(idPortable))
                    return Erreur(400, "idPortable manquant");
                return donnees.EstAutorise(idPortable) ? Results.Ok() : Erreur(403, "Portable non autorisé");
            });

            // 8. Messages to HR: {IdPortable, contactSocials:[{DateMessage, Message, fichiers}]}.
            app.MapPost("/ContactSocial", async (HttpRequest requete) =>
            {
                JsonObject corps = await LireCorps(requete) as JsonObject;
                string idPortable = OutilsJson.Texte(corps?["IdPortable"]);
                List<JsonObject> messages = OutilsJson.Objets(corps?["contactSocials"]);
                if (string.IsNullOrEmpty(idPortable) || messages == null)
                    return CorpsIllisible();
                donnees.AjouterMessages(idPortable, messages);
                return Results.Ok();
            });

            // 9. Work days: {idPortable, journeeTravails:[Journee]}; a day replaces the one of its date.
            app.MapPost("/Journee", async (HttpRequest requete) =>
            {
                JsonObject corps = await LireCorps(requete) as JsonObject;
                string idPortable = OutilsJson.Texte(corps?["idPortable"]);
                List<JsonObject> journees = OutilsJson.Objets(corps?["journeeTravails"]);
                if (string.IsNullOrEmpty(idPortable) || journees == null)
                    return CorpsIllisible();
                foreach (JsonObject journee in journees)
                {
                    if (!OutilsJson.NormaliserJour(journee, "Date"))
                        return Erreur(400, "Date de journée illisible");
                    OutilsJson.CompleterBlocs(journee);
                }
                donnees.AjouterJournees(idPortable, journees);
                return Results.Ok();
            });

            // 10. The device's work days plus its account's absence days.
            app.MapGet("/Journee", (HttpRequest requete) =>
                AvecIdPortable(requete, idPortable => Json(donnees.JourneesDe(idPortable))));

            // 11. The device's excluded days: [{Jours}].
            app.MapGet("/JoursAExclure", (HttpRequest requete) =>
                AvecIdPortable(requete, idPortable => Json(donnees.JoursExclusDe(idPortable))));

            // 12. Excluded days to add: [{Jours}].
            app.MapPost("/JoursAExclure", async (HttpRequest requete) =>
            {
                string idPortable = requete.Query["idPortable"];
                List<JsonObject> jours = OutilsJson.Objets(await LireCorps(requete));
                if (string.IsNullOrEmpty(idPortable) || jours == null)
                    return CorpsIllisible();
                List<DateTime?> dates = jours.Select(j => OutilsJson.LireJour(j["Jours"])).ToList();
                if (dates.Any(d => d == null))
                    return Erreur(400, "Jour à exclure illisible");
                donnees.AjouterJoursExclus(idPortable, dates.Select(d => d.Value));
                return Results.Ok();
            });

            // 13. Absence requests: {IdPortable, Abscences:[Abscence]}, stored as not yet handled.
            app.MapPost("/DemandeAbsence", async (HttpRequest requete) =>
            {
                JsonObject corps = await LireCorps(requete) as JsonObject;
                string idPortable = OutilsJson.Texte(corps?["IdPortable"]);
                List<JsonObject> demandes = OutilsJson.Objets(corps?["Abscences"]);
                if (string.IsNullOrEmpty(idPortable) || demandes == null)
                    return CorpsIllisible();
                foreach (JsonObject demande in demandes)
                {
                    if (!OutilsJson.NormaliserJour(demande, "DateDebut") || !OutilsJson.NormaliserJour(demande, "DateFin"))
                        return Erreur(400, "Date d'absence illisible");
                    if (!OutilsJson.MomentsAbsence.Contains(OutilsJson.Texte(demande["MomentDebut"]))
                        || !OutilsJson.MomentsAbsence.Contains(OutilsJson.Texte(demande["MomentFin"])))
                        return Erreur(400, "Moment d'absence inconnu");
                }
                donnees.AjouterDemandesAbsence(idPortable, demandes, DateTime.Now);
                return Results.Ok();
            });

            // 14. Every absence request of the device: {IdPortable, Abscences}.
            app.MapGet("/DemandeAbsence", (HttpRequest requete) =>
                AvecIdPortable(requete, idPortable => Json(donnees.DemandesAbsenceDe(idPortable))));

            // 15. Password recovery: the mail is printed and recorded, not sent.
            app.MapGet("/RecuperationMotDePasse", (HttpRequest requete) =>
            {
                MailEnvoye mail = donnees.EnvoyerMotDePasse(requete.Query["email"]);
                if (mail == null)
                    return Erreur(404, "Adresse email inconnue");
                Console.WriteLine("---- Mail (non envoyé) ----\nÀ : " + mail.Destinataire + "\nObjet : " + mail.Sujet + "\n\n" + mail.Corps + "\n---------------------------");
                return Results.Ok();
            });

            app.MapFallback((HttpRequest requete) => Erreur(404, "Ressource inconnue: " + requete.Method + " " + requete.Path));
        }

        /// <summary>The request body as JSON; null when it is empty or not JSON.</summary>
        private static async Task<JsonNode> LireCorps(HttpRequest requete)
        {
            using StreamReader lecteur = new StreamReader(requete.Body, Encoding.UTF8);
            return OutilsJson.Lire(await lecteur.ReadToEndAsync());
        }

        private static IResult AvecIdPortable(HttpRequest requete, Func<string, IResult> reponse)
        {
            string idPortable = requete.Query["idPortable"];
            return string.IsNullOrEmpty(idPortable) ? Erreur(400, "idPortable manquant") : reponse(idPortable);
        }

        private static IResult Json(JsonNode noeud)
        {
            return Results.Content(noeud?.ToJsonString(OutilsJson.Options) ?? "null", "application/json", Encoding.UTF8);
        }

        private static IResult CorpsIllisible()
        {
            return Erreur(400, "Corps de la requête illisible");
        }

        private static IResult Erreur(int statut, string message)
        {
            JsonObject erreur = new JsonObject { ["errorCode"] = statut, ["errorMessage"] = message };
            return Results.Content(erreur.ToJsonString(OutilsJson.Options), "application/json", Encoding.UTF8, statut);
        }
    }
}
