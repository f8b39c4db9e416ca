// Stand-in for the company's REST server (NOT the real server): JSON helpers shared by the
// endpoints and the state. Shapes follow what the app's Newtonsoft.Json writes and reads with its
// default settings: property names exactly as the C# names, enums as numbers, TimeSpan as
// "07:30:00", DateTime as "2026-03-05T00:00:00".

using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace MELRIREL.Serveur
{
    /// <summary>JSON reading and writing in the app's shapes.</summary>
    public static class OutilsJson
    {
        /// <summary>Names stay exactly as written (no naming policy); accents are written as is.</summary>
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>Property look-ups accept any case ("idPortable" and "IdPortable" alike).</summary>
        public static readonly JsonNodeOptions OptionsNoeuds = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        /// <summary>The four labels of the app's absence periods (Globals.GetListPeriodeAbscences).</summary>
        public static readonly string[] MomentsAbsence =
        {
            "Fin de matinée",
            "Fin de journée",
            "Reprise au matin",
            "Reprise début d'après-midi"
        };

        /// <summary>Parses a JSON text; null when it is not JSON.</summary>
        public static JsonNode Lire(string texte)
        {
            try
            {
                return JsonNode.Parse(texte, OptionsNoeuds);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>A date as the app reads it back: "2026-03-05T00:00:00", no offset.</summary>
        public static string FormaterDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The calendar day of a date the app sent, or null when it is not a date. A date with an
        /// offset ("2026-03-05T00:00:00+01:00") keeps the day written, which is the sender's local
        /// day; a UTC date ("...Z") is taken in this machine's local time.
        /// </summary>
        public static DateTime? LireJour(JsonNode noeud)
        {
            if (noeud is not JsonValue valeur || !valeur.TryGetValue(out string texte))
                return null;
            if (!DateTimeOffset.TryParse(texte, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTimeOffset date))
                return null;
            DateTime horloge = texte.TrimEnd().EndsWith("Z", StringComparison.OrdinalIgnoreCase)
                ? date.ToLocalTime().DateTime
                : date.DateTime;
            return horloge.Date;
        }

        /// <summary>Rewrites a date property as its calendar day at midnight; false when unreadable.</summary>
        public static bool NormaliserJour(JsonObject objet, string propriete)
        {
            DateTime? jour = LireJour(objet[propriete]);
            if (jour == null)
                return false;
            objet[propriete] = FormaterDate(jour.Value);
            return true;
        }

        /// <summary>A string property, or null.</summary>
        public static string Texte(JsonNode noeud)
        {
            return noeud is JsonValue valeur && valeur.TryGetValue(out string texte) ? texte : null;
        }

        /// <summary>An integer property, or null.</summary>
        public static int? Entier(JsonNode noeud)
        {
            if (noeud is not JsonValue valeur)
                return null;
            if (valeur.TryGetValue(out int entier))
                return entier;
            if (valeur.TryGetValue(out double reel) && reel == Math.Floor(reel))
                return (int)reel;
            return null;
        }

        /// <summary>A boolean property; false when absent.</summary>
        public static bool Booleen(JsonNode noeud)
        {
            return noeud is JsonValue valeur && valeur.TryGetValue(out bool b) && b;
        }

        /// <summary>Detached copies of an array's objects; null when it is not an array of objects.</summary>
        public static List<JsonObject> Objets(JsonNode noeud)
        {
            if (noeud is not JsonArray tableau)
                return null;
            List<JsonObject> objets = new List<JsonObject>();
            foreach (JsonNode element in tableau)
            {
                if (element is not JsonObject objet)
                    return null;
                objets.Add((JsonObject)objet.DeepClone());
            }
            return objets;
        }

        /// <summary>A JSON array of copies (a node can only have one parent).</summary>
        public static JsonArray Tableau(IEnumerable<JsonNode> noeuds)
        {
            JsonArray tableau = new JsonArray();
            foreach (JsonNode noeud in noeuds)
                tableau.Add(noeud?.DeepClone());
            return tableau;
        }

        /// <summary>An empty TempsTravail block (ENTITE/TempsTravail).</summary>
        public static JsonObject BlocVide()
        {
            return new JsonObject
            {
                ["Debut"] = "00:00:00",
                ["commentaireDebut"] = null,
                ["Fin"] = "00:00:00",
                ["commentaireFin"] = null
            };
        }

        /// <summary>Gives a Journee its four TempsTravail blocks: the app reads them all.</summary>
        public static void CompleterBlocs(JsonObject journee)
        {
            foreach (string bloc in new[] { "HeureMatin", "HeureApresMidi", "ConduiteMatin", "ConduiteSoir" })
            {
                if (journee[bloc] is not JsonObject)
                    journee[bloc] = BlocVide();
            }
        }
    }
}
