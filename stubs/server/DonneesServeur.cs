// Stand-in for the company's REST server (NOT the real server): its state, held in memory and
// seeded at start from donnees.json.
//
// Format of donnees.json (JSON has no comments, so it is described here; a property whose name
// starts with "_" is a comment and is ignored):
// {
//   "HeureDebutPrevue": "07:30:00",      planned start of a weekday, the Heure of the computed calendar
//   "JoursFeries": ["01-01", "05-01"],   public holidays as "MM-dd", the same every year
//   "Configuration": {                   ConfigurationApp as the app reads it, less its calendar:
//     "Salaries", "Emplois", "Dossiers", "TypesPannesDossier",
//     "ConfigurationTypePanneDossierCommentaires", "Villes", "Unites", "Liens" (lists in the
//     ENTITE shapes), "NbJoursJourneeRemonte", "NbJoursMinDateDeclarationAbsence" (day offsets)
//   },
//   "Comptes": [                         the staff accounts
//     {
//       "Portable": { InfoPortable: IdPortable, NomProprio, PrenomProprio, TelProprio,
//                     MotPassePortable, Email, Ctyp, Fonction, EstForfaitJour, EstAutorise,
//                     DateEmbauche, TempsPauseDejeuner, LiensLu: [{"id": 1}] },
//       "JoursAbsence": [ {"Decalage": -3, "AbsenceMatin": true, "AbsenceAprem": true} ],
//                     absence days, "Decalage" in days from the day the server starts
//       "DemandesAbsence": [ { an Abscence (ENTITE/Abscence.cs) whose dates are given as
//                     "DecalageDemande", "DecalageDebut", "DecalageFin": days from that day } ]
//     }
//   ]
// }

using System.Text.Json.Nodes;

namespace MELRIREL.Serveur
{
    /// <summary>A password-recovery mail the server "sent" (printed, not sent).</summary>
    public record MailEnvoye(string Destinataire, string Sujet, string Corps);

    /// <summary>
    /// The stand-in's whole state: one per created app (a singleton of its services). Kestrel runs
    /// requests on several threads, so every read or change goes under <see cref="Verrou"/>; a
    /// test that reads or adjusts the members directly does the same. Keys are IdPortable values.
    /// </summary>
    public sealed class DonneesServeur
    {
        /// <summary>Lock for every member below.</summary>
        public object Verrou { get; } = new object();

        /// <summary>The reference lists and day offsets of ConfigurationApp, without the calendar.</summary>
        public JsonObject Configuration { get; private set; }

        /// <summary>Planned start of a weekday in the computed calendar.</summary>
        public TimeSpan HeureDebutPrevue { get; set; }

        /// <summary>Public holidays as "MM-dd".</summary>
        public List<string> JoursFeries { get; } = new List<string>();

        /// <summary>The accounts (InfoPortable, with LiensLu as [{id, Url}]) by IdPortable.</summary>
        public Dictionary<string, JsonObject> Comptes { get; } = new Dictionary<string, JsonObject>();

        /// <summary>The data file's absence days (Journee, EstJourneeAbsence true) by account; they follow the account when it moves.</summary>
        public Dictionary<string, List<JsonObject>> AbsencesComptes { get; } = new Dictionary<string, List<JsonObject>>();

        /// <summary>The data file's absence requests (Abscence) by account; they follow the account when it moves.</summary>
        public Dictionary<string, List<JsonObject>> DemandesComptes { get; } = new Dictionary<string, List<JsonObject>>();

        /// <summary>Breakdown reports received (Panne, as sent) by device.</summary>
        public Dictionary<string, List<JsonObject>> Pannes { get; } = new Dictionary<string, List<JsonObject>>();

        /// <summary>Messages to HR received (ContactSocial with its fichiers, as sent) by device.</summary>
        public Dictionary<string, List<JsonObject>> Messages { get; } = new Dictionary<string, List<JsonObject>>();

        /// <summary>Work days received (Journee, Date at midnight, four blocks present) by device, one per date.</summary>
        public Dictionary<string, List<JsonObject>> Journees { get; } = new Dictionary<string, List<JsonObject>>();

        /// <summary>Excluded days received (midnight) by device.</summary>
        public Dictionary<string, List<DateTime>> JoursExclus { get; } = new Dictionary<string, List<DateTime>>();

        /// <summary>Absence requests received (Abscence, Statut 0, DateDemande = reception) by device.</summary>
        public Dictionary<string, List<JsonObject>> DemandesAbsence { get; } = new Dictionary<string, List<JsonObject>>();

        /// <summary>Password-recovery mails "sent", in order.</summary>
        public List<MailEnvoye> Mails { get; } = new List<MailEnvoye>();

        /// <summary>The requests answered, as "GET /Journee?idPortable=..." lines.</summary>
        public List<string> Requetes { get; } = new List<string>();

        /// <summary>Reads the data file; day offsets count from <paramref name="aujourdhui"/> (default today).</summary>
        public static DonneesServeur Charger(string fichier, DateTime? aujourdhui = null)
        {
            DateTime jour = (aujourdhui ?? DateTime.Today).Date;
            JsonObject racine = OutilsJson.Lire(File.ReadAllText(fichier)) as JsonObject
                ?? throw new InvalidDataException("Fichier de données illisible: " + fichier);

            DonneesServeur donnees = new DonneesServeur();
            donnees.Configuration = racine["Configuration"] is JsonObject configuration
                ? (JsonObject)configuration.DeepClone()
                : new JsonObject();
            donnees.HeureDebutPrevue = TimeSpan.Parse(OutilsJson.Texte(racine["HeureDebutPrevue"]) ?? "07:30:00");
            foreach (JsonNode ferie in racine["JoursFeries"] as JsonArray ?? new JsonArray())
                donnees.JoursFeries.Add(OutilsJson.Texte(ferie));

            foreach (JsonObject compte in OutilsJson.Objets(racine["Comptes"]) ?? new List<JsonObject>())
            {
                JsonObject portable = (JsonObject)compte["Portable"].DeepClone();
                string idPortable = OutilsJson.Texte(portable["IdPortable"]);
                donnees.EnregistrerCompte(portable);

                List<JsonObject> absences = new List<JsonObject>();
                foreach (JsonObject absence in OutilsJson.Objets(compte["JoursAbsence"]) ?? new List<JsonObject>())
                {
                    absences.Add(JourneeAbsence(
                        jour.AddDays(OutilsJson.Entier(absence["Decalage"]) ?? 0),
                        OutilsJson.Booleen(absence["AbsenceMatin"]),
                        OutilsJson.Booleen(absence["AbsenceAprem"])));
                }
                donnees.AbsencesComptes[idPortable] = absences;

                List<JsonObject> demandes = new List<JsonObject>();
                foreach (JsonObject demandeFichier in OutilsJson.Objets(compte["DemandesAbsence"]) ?? new List<JsonObject>())
                {
                    // "DecalageDebut": 10 becomes "DateDebut": today + 10 days, in the same place.
                    JsonObject demande = new JsonObject(OutilsJson.OptionsNoeuds);
                    foreach (KeyValuePair<string, JsonNode> propriete in demandeFichier)
                    {
                        if (propriete.Key.StartsWith("Decalage"))
                            demande["Date" + propriete.Key.Substring("Decalage".Length)] = OutilsJson.FormaterDate(jour.AddDays(OutilsJson.Entier(propriete.Value) ?? 0));
                        else
                            demande[propriete.Key] = propriete.Value?.DeepClone();
                    }
                    demandes.Add(demande);
                }
                donnees.DemandesComptes[idPortable] = demandes;
            }
            return donnees;
        }

        /// <summary>An absence day as GET /Journee returns it.</summary>
        private static JsonObject JourneeAbsence(DateTime date, bool matin, bool apresMidi)
        {
            JsonObject journee = new JsonObject
            {
                ["typeJourne"] = 0,
                ["Date"] = OutilsJson.FormaterDate(date),
                ["Commentaire"] = null,
                ["idVilleChantier"] = null,
                ["CommentaireVilleChantier"] = null,
                ["Dcod"] = null,
                ["informationChargementsMatin"] = null,
                ["TempsAdditionnelMatin"] = 0,
                ["informationChargementsSoir"] = null,
                ["TempsAdditionnelSoir"] = 0,
                ["PauseRepas"] = false,
                ["SurChantier"] = false,
                ["EstJourneeAbsence"] = true,
                ["AbsenceMatin"] = matin,
                ["AbsenceAprem"] = apresMidi,
                ["EstValide"] = true
            };
            OutilsJson.CompleterBlocs(journee);
            return journee;
        }

        private static List<T> ListeDe<T>(Dictionary<string, List<T>> dictionnaire, string idPortable)
        {
            if (!dictionnaire.TryGetValue(idPortable, out List<T> liste))
            {
                liste = new List<T>();
                dictionnaire[idPortable] = liste;
            }
            return liste;
        }

        private static IEnumerable<T> Ou<T>(Dictionary<string, List<T>> dictionnaire, string idPortable)
        {
            return dictionnaire.TryGetValue(idPortable, out List<T> liste) ? liste : Enumerable.Empty<T>();
        }

        /// <summary>The ConfigurationApp of a day: the reference lists plus the calendar around it.</summary>
        public JsonObject ConfigurationDuJour(DateTime aujourdhui)
        {
            lock (Verrou)
            {
                JsonObject configuration = (JsonObject)Configuration.DeepClone();
                JsonArray calendrier = new JsonArray();
                DateTime fin = aujourdhui.Date.AddMonths(4);
                for (DateTime jour = aujourdhui.Date.AddMonths(-4); jour <= fin; jour = jour.AddDays(1))
                {
                    bool ferie = JoursFeries.Contains(jour.ToString("MM-dd"));
                    bool weekEnd = jour.DayOfWeek == DayOfWeek.Saturday || jour.DayOfWeek == DayOfWeek.Sunday;
                    bool travaille = !ferie && !weekEnd;
                    calendrier.Add(new JsonObject
                    {
                        ["Date"] = OutilsJson.FormaterDate(jour),
                        ["Heure"] = (travaille ? HeureDebutPrevue : TimeSpan.Zero).ToString(@"hh\:mm\:ss"),
                        ["Valide"] = travaille,
                        ["typeJourneeAngenda"] = ferie ? 2 : 0
                    });
                }
                configuration["calendrierJourneeTravails"] = calendrier;
                return configuration;
            }
        }

        /// <summary>
        /// Stores a registration as sent, replacing the one with the same IdPortable. DateEmbauche
        /// becomes its calendar day; LiensLu keeps the read links already held when none is sent.
        /// </summary>
        public void EnregistrerCompte(JsonObject portable)
        {
            lock (Verrou)
            {
                string idPortable = OutilsJson.Texte(portable["IdPortable"]);
                OutilsJson.NormaliserJour(portable, "DateEmbauche");
                JsonArray liens = portable["LiensLu"] as JsonArray;
                if (liens == null && Comptes.TryGetValue(idPortable, out JsonObject ancien))
                    liens = ancien["LiensLu"] as JsonArray;
                List<int> idLiens = (liens ?? new JsonArray())
                    .Select(l => OutilsJson.Entier(l?["id"]))
                    .Where(id => id.HasValue)
                    .Select(id => id.Value)
                    .ToList();
                portable["LiensLu"] = new JsonArray();
                Comptes[idPortable] = portable;
                AjouterLiens(portable, idLiens);
            }
        }

        /// <summary>Moves the account held under one IdPortable to another, with its data-file absences; false when unknown.</summary>
        public bool DeplacerCompte(string ancienId, string nouveauId)
        {
            lock (Verrou)
            {
                if (!Comptes.Remove(ancienId, out JsonObject compte))
                    return false;
                compte["IdPortable"] = nouveauId;
                Comptes[nouveauId] = compte;
                if (ancienId != nouveauId)
                {
                    AbsencesComptes[nouveauId] = AbsencesComptes.Remove(ancienId, out List<JsonObject> absences) ? absences : new List<JsonObject>();
                    DemandesComptes[nouveauId] = DemandesComptes.Remove(ancienId, out List<JsonObject> demandes) ? demandes : new List<JsonObject>();
                }
                return true;
            }
        }

        /// <summary>Adds links to an account's LiensLu, once each; false when the device has no account.</summary>
        public bool MarquerLiensLus(string idPortable, IEnumerable<int> idLiens)
        {
            lock (Verrou)
            {
                if (!Comptes.TryGetValue(idPortable, out JsonObject compte))
                    return false;
                AjouterLiens(compte, idLiens);
                return true;
            }
        }

        private void AjouterLiens(JsonObject compte, IEnumerable<int> idLiens)
        {
            JsonArray liensLus = (JsonArray)compte["LiensLu"];
            foreach (int id in idLiens)
            {
                if (liensLus.Any(l => OutilsJson.Entier(l?["id"]) == id))
                    continue;
                JsonNode reference = (Configuration?["Liens"] as JsonArray)?.FirstOrDefault(l => OutilsJson.Entier(l?["id"]) == id);
                liensLus.Add(new JsonObject { ["id"] = id, ["Url"] = OutilsJson.Texte(reference?["Url"]) });
            }
        }

        /// <summary>The ids of the links a device's account has read (empty when no account).</summary>
        public List<int> LiensLus(string idPortable)
        {
            lock (Verrou)
            {
                if (!Comptes.TryGetValue(idPortable, out JsonObject compte))
                    return new List<int>();
                return ((JsonArray)compte["LiensLu"]).Select(l => OutilsJson.Entier(l?["id"]) ?? 0).ToList();
            }
        }

        /// <summary>
        /// A copy of the account found by a GET /Mobile search, or null. Mode 0: the IdPortable;
        /// mode 2: telephone + "972971972" + password; mode 3: the same key, already decoded from
        /// Base64 by the caller.
        /// </summary>
        public JsonObject TrouverCompte(int mode, string valeur)
        {
            lock (Verrou)
            {
                JsonObject compte = null;
                if (mode == 0)
                    Comptes.TryGetValue(valeur, out compte);
                else
                    compte = Comptes.Values.FirstOrDefault(c =>
                        OutilsJson.Texte(c["TelProprio"]) + "972971972" + OutilsJson.Texte(c["MotPassePortable"]) == valeur);
                return (JsonObject)compte?.DeepClone();
            }
        }

        /// <summary>Whether the device's account exists and is authorised.</summary>
        public bool EstAutorise(string idPortable)
        {
            lock (Verrou)
            {
                return Comptes.TryGetValue(idPortable, out JsonObject compte) && OutilsJson.Booleen(compte["EstAutorise"]);
            }
        }

        public void AjouterPannes(string idPortable, List<JsonObject> pannes)
        {
            lock (Verrou)
            {
                ListeDe(Pannes, idPortable).AddRange(pannes);
            }
        }

        public void AjouterMessages(string idPortable, List<JsonObject> messages)
        {
            lock (Verrou)
            {
                ListeDe(Messages, idPortable).AddRange(messages);
            }
        }

        /// <summary>Stores days already normalised (Date at midnight); each replaces the one of the same date.</summary>
        public void AjouterJournees(string idPortable, List<JsonObject> journees)
        {
            lock (Verrou)
            {
                List<JsonObject> stockees = ListeDe(Journees, idPortable);
                foreach (JsonObject journee in journees)
                {
                    string date = OutilsJson.Texte(journee["Date"]);
                    stockees.RemoveAll(j => OutilsJson.Texte(j["Date"]) == date);
                    stockees.Add(journee);
                }
            }
        }

        /// <summary>GET /Journee: the device's days plus its account's data-file absence days, by date.</summary>
        public JsonArray JourneesDe(string idPortable)
        {
            lock (Verrou)
            {
                return OutilsJson.Tableau(Ou(Journees, idPortable)
                    .Concat(Ou(AbsencesComptes, idPortable))
                    .OrderBy(j => OutilsJson.Texte(j["Date"]), StringComparer.Ordinal));
            }
        }

        public void AjouterJoursExclus(string idPortable, IEnumerable<DateTime> jours)
        {
            lock (Verrou)
            {
                List<DateTime> stockes = ListeDe(JoursExclus, idPortable);
                foreach (DateTime jour in jours)
                {
                    if (!stockes.Contains(jour.Date))
                        stockes.Add(jour.Date);
                }
            }
        }

        /// <summary>GET /JoursAExclure: [{Jours}] by date.</summary>
        public JsonArray JoursExclusDe(string idPortable)
        {
            lock (Verrou)
            {
                return new JsonArray(Ou(JoursExclus, idPortable).OrderBy(j => j)
                    .Select(j => (JsonNode)new JsonObject { ["Jours"] = OutilsJson.FormaterDate(j) }).ToArray());
            }
        }

        /// <summary>Stores requests already normalised, as not yet handled (Statut 0) and asked at <paramref name="maintenant"/>.</summary>
        public void AjouterDemandesAbsence(string idPortable, List<JsonObject> demandes, DateTime maintenant)
        {
            lock (Verrou)
            {
                foreach (JsonObject demande in demandes)
                {
                    demande["Statut"] = 0;
                    demande["DateDemande"] = OutilsJson.FormaterDate(new DateTime(maintenant.Ticks - maintenant.Ticks % TimeSpan.TicksPerSecond));
                }
                ListeDe(DemandesAbsence, idPortable).AddRange(demandes);
            }
        }

        /// <summary>GET /DemandeAbsence: {IdPortable, Abscences}, the account's data-file requests then the device's.</summary>
        public JsonObject DemandesAbsenceDe(string idPortable)
        {
            lock (Verrou)
            {
                return new JsonObject
                {
                    ["IdPortable"] = idPortable,
                    ["Abscences"] = OutilsJson.Tableau(Ou(DemandesComptes, idPortable).Concat(Ou(DemandesAbsence, idPortable)))
                };
            }
        }

        /// <summary>Records (and returns) the password mail for the account with that email; null when none has it.</summary>
        public MailEnvoye EnvoyerMotDePasse(string email)
        {
            lock (Verrou)
            {
                JsonObject compte = Comptes.Values.FirstOrDefault(c =>
                    string.Equals(OutilsJson.Texte(c["Email"])?.Trim(), email?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (compte == null || string.IsNullOrWhiteSpace(email))
                    return null;
                MailEnvoye mail = new MailEnvoye(
                    OutilsJson.Texte(compte["Email"]),
                    "MELRIREL : votre mot de passe",
                    "Bonjour " + OutilsJson.Texte(compte["PrenomProprio"]) + " " + OutilsJson.Texte(compte["NomProprio"]) + ",\n\n"
                    + "Votre mot de passe MELRIREL est : " + OutilsJson.Texte(compte["MotPassePortable"]) + "\n"
                    + "Identifiant (téléphone) : " + OutilsJson.Texte(compte["TelProprio"]) + "\n\n"
                    + "Le service du personnel");
                Mails.Add(mail);
                return mail;
            }
        }
    }
}
