/*
 * Wraps the HTTP web service used by the tablet: each public method builds a RestSharp request
 * against the base address held in UrlWs, sends it synchronously, and either returns the
 * deserialized JSON body or turns a failure into an exception. Every call checks the shared
 * Globals.ConnexionOk flag first and throws before sending when it is false. Most calls identify
 * the device through Globals.IdTablette. Sending paths convert local records into transfer
 * objects, serialize them with Newtonsoft.Json and post them. The contact paths also read pending
 * rows through Globals.serviceDao and mark them synchronized only after the server answers 200.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MELRIREL.ENTITE;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using Newtonsoft.Json;
using RestSharp;

namespace MELRIREL.SERVICES
{
    /// <summary>
    /// Holds no state besides the base address, and each call creates its own RestClient through
    /// GetRestClient, so nothing carries over from one request to the next.
    /// </summary>
    public class ServiceSynchro
    {

        /// <summary>
        /// Base address that every relative resource path below is appended to; only the
        /// constructors assign it.
        /// </summary>
        private string UrlWs;

        /// <summary>
        /// Uses the given base address as it is; nothing checks it here, so a malformed value only
        /// matters once GetRestClient builds a client from it.
        /// </summary>
        public ServiceSynchro(String url)
        {
            UrlWs = url;
        }

        /// <summary>
        /// Falls back to a fixed default base address when the caller supplies none.
        /// </summary>
        public ServiceSynchro()
        {
            UrlWs = "http://services.example:1029";

        }


        /// <summary>
        /// Builds a new RestClient on UrlWs for each request; any error from the RestClient
        /// constructor is rethrown to the caller.
        /// </summary>
        private RestClient GetRestClient()
        {

            RestClient client = null;
            try
            {
                client = new RestClient(UrlWs);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return client;
        }



        /// <summary>
        /// Fetches the application configuration with a GET on /Configuration and deserializes a
        /// 200 body into ConfigurationApp. Any other status is read as an Erreur body, and its
        /// errorMessage becomes the message of the thrown exception.
        /// </summary>
        public ConfigurationApp GetConfiguration()
        {

            ConfigurationApp configurationApp = null;
            Erreur erreurWs = null;

            string resultat = string.Empty;

            try
            {

                RestClient client = GetRestClient();
                var request = new RestRequest("/Configuration", Method.Get);
                request.AddHeader("Content-Type", "application/json");
                request.RequestFormat = DataFormat.Json;
                // Timeout is in milliseconds, so 5000 gives the server five seconds, the limit
                // used by every call here except the contact post.
                request.Timeout = 5000;

                // The offline check comes after the request is built but before Execute, so no
                // request is sent when Globals.ConnexionOk is false; the caller gets an exception
                // with this text instead.
                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");


                RestResponse reponse = client.Execute(request);
                if (reponse.StatusCode == System.Net.HttpStatusCode.OK)
                {

                    resultat = reponse.Content;
                    configurationApp = JsonConvert.DeserializeObject<ConfigurationApp>(resultat);
                }
                else
                {
                    erreurWs = JsonConvert.DeserializeObject<Erreur>(reponse.Content);
                    throw new Exception(erreurWs.errorMessage);

                }


            }
            catch (Exception ex)
            {
                throw ex;
            }

            return configurationApp;
        }

        /// <summary>
        /// Wraps a single breakdown in a one-element list so it goes through the same batch path as
        /// SynchroniserPannes and reaches the server as a JSON array of one item.
        /// </summary>
        public void SynchroniserPanne(Panne panne)
        {
            try
            {
                List<Panne> pannes = new List<Panne>();
                pannes.Add(panne);
                SynchroniserPannes(pannes);

            }
            catch (Exception ex)
            {
                throw ex;

            }

        }

        /// <summary>
        /// Sends the whole list in a single request, and any exception from PostPannes reaches the
        /// caller.
        /// </summary>
        public void SynchroniserPannes(List<Panne> pannes)
        {

            try
            {
                PostPannes(pannes);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {

            }



        }



        /// <summary>
        /// Posts the breakdowns as a JSON array to /Panne/ followed by the tablet id, so the sender
        /// is identified by the path rather than by the body.
        /// </summary>
        private void PostPannes(List<Panne> pannes)
        {

            try
            {

                RestClient client = GetRestClient();
                var request = new RestRequest("/Panne/" + Globals.IdTablette, Method.Post);
                request.AddHeader("Content-Type", "application/json");
                request.RequestFormat = DataFormat.Json;
                request.AddParameter("application/json", JsonConvert.SerializeObject(pannes), ParameterType.RequestBody);
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                RestResponse response = client.Execute(request);

                // Only 200 counts as success; any other code, including other 2xx codes such as
                // 201 or 204, throws with the errorMessage read from the body.
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    Erreur erreurSynchro = JsonConvert.DeserializeObject<Erreur>(response.Content);
                    throw new Exception(erreurSynchro.errorMessage);

                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }





        /// <summary>
        /// Registers the device by posting InfoPortable to /Mobile. Unlike the other posts, only a
        /// 500 answer is read as an Erreur body. For any other non-200 status, the exception
        /// carries the ErrorMessage that RestSharp set on the response.
        /// </summary>
        public void InscrirePortable(InfoPortable infoPortable)
        {
            try
            {

                RestClient client = GetRestClient();
                var request = new RestRequest("/Mobile", Method.Post);
                request.AddHeader("Content-Type", "application/json");
                request.RequestFormat = DataFormat.Json;
                request.AddParameter("application/json", JsonConvert.SerializeObject(infoPortable), ParameterType.RequestBody);
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                RestResponse response = client.Execute(request);

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    {
                        Erreur erreurSynchro = JsonConvert.DeserializeObject<Erreur>(response.Content);
                        throw new Exception(erreurSynchro.errorMessage);
                    }
                    else
                        throw new Exception(response.ErrorMessage);  

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Updates device information with a PUT on the same /Mobile resource. Every non-200 answer
        /// produces the same fixed message, and the response body is never read.
        /// </summary>
        public void UpdatePortable(UpdateInformationPortable updateInformationPortable)
        {
            try
            {

                RestClient client = GetRestClient();
                var request = new RestRequest("/Mobile", Method.Put);
                request.AddHeader("Content-Type", "application/json");
                request.RequestFormat = DataFormat.Json;
                request.AddParameter("application/json", JsonConvert.SerializeObject(updateInformationPortable), ParameterType.RequestBody);
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                RestResponse response = client.Execute(request);

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw new Exception("Erreur lors inscription du portable");

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Posts the device information to /MettreAjourLien; a 200 answer is success and nothing is
        /// returned.
        /// </summary>
        public void UpdateLiens(InfoPortable infoPortable)
        {
            try
            {

                RestClient client = GetRestClient();
                var request = new RestRequest("/MettreAjourLien", Method.Post);
                request.AddHeader("Content-Type", "application/json");
                request.RequestFormat = DataFormat.Json;
                request.AddParameter("application/json", JsonConvert.SerializeObject(infoPortable), ParameterType.RequestBody);
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                RestResponse response = client.Execute(request);

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    Erreur erreurSynchro = JsonConvert.DeserializeObject<Erreur>(response.Content);
                    throw new Exception(erreurSynchro.errorMessage);

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Looks up device information with a GET on /Mobile, passing mode and valeur as query
        /// parameters, and returns the deserialized InfoPortable body.
        /// </summary>
        public InfoPortable InformationPortable(int mode, string valeur)
        {

            RestResponse response = null;
            InfoPortable info = null;
            string url;
            string resultat = string.Empty;


            try
            {

                //On remplace les espaces et autre symbole par des caractéres valide pour l'utilisation sur une URL
                valeur = System.Web.HttpUtility.UrlEncode(valeur);

                // HttpUtility.UrlEncode has turned a value such as "a b&c" into "a+b%26c", so its
                // ampersand no longer splits the query string built here; mode is an int and is
                // formatted directly.
                url = string.Format("/Mobile?mode={0}&valeur={1}", mode, valeur);
                RestClient client = GetRestClient();
                var request = new RestRequest(url, Method.Get);
                request.AddHeader("Content-Type", "application/json");
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                response = client.Execute(request);

                // Here the error text carries the status code and its description instead of an
                // Erreur body read from the response.
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    throw new Exception("Erreur lors inscription du portable StatusCode: " + response.StatusCode.ToString() + " detail: " + response.StatusDescription);


                resultat = response.Content;

                info = JsonConvert.DeserializeObject<InfoPortable>(resultat);
                return info;
            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception carrying only the message, so callers see neither
                // the original exception type nor its stack, whatever failed inside the block.
                throw new Exception(ex.Message);

            }

        }
        /// <summary>
        /// Asks /ControleAccess whether this tablet may use the service, sending Globals.IdTablette
        /// as idPortable. Returns true only for a 200 answer; a response with any other status, for
        /// example 403, returns false instead of throwing. The offline exception, and any other
        /// failure inside the block, is rethrown as a plain Exception with only the message.
        /// </summary>
        public bool EstAuthorise()
        {

            RestResponse response = null;

            string url;
            string resultat = string.Empty;
            bool estok = false;


            try
            {


                url = string.Format("/ControleAccess?idPortable={0}", Globals.IdTablette);
                RestClient client = GetRestClient();
                var request = new RestRequest(url, Method.Get);
                request.AddHeader("Content-Type", "application/json");
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                response = client.Execute(request);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    estok = true;

                return estok;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);

            }

        }

        /// <summary>
        /// Sends every contact still pending locally in one batch. For each pending row, its files
        /// are loaded and merged with it into a ContactSocial. The whole list is then posted, and
        /// only afterwards are the rows marked synchronized. A null or empty pending list sends
        /// nothing and marks nothing.
        /// </summary>
        public void SynchroniserAllContactDb()
        {

            try
            {
                List<ContactSocialDB> contactSocialDBs = Globals.serviceDao.GetContactSocialsASynchroniser();
                if (contactSocialDBs != null)
                {
                    if (contactSocialDBs.Count > 0)
                    {

                        List<ContactSocial> contactSocials = new List<ContactSocial>();

                        foreach (ContactSocialDB contactSocialDB in contactSocialDBs)
                        {
                            List<FichierDB> fichierDBs = Globals.serviceDao.GetFichierContactDB(contactSocialDB);
                            ContactSocial contactSocial = Globals.ConvertirContactSocialDBToContactSocial(contactSocialDB, fichierDBs);

                            contactSocials.Add(contactSocial);
                        }

                        // Marking comes after the post because PostContactSocial throws on any
                        // non-200 answer, which skips the next line and leaves the rows unmarked.
                        PostContactSocial(contactSocials);
                        Globals.serviceDao.ContactSocialsSynchronise(contactSocialDBs);

                    }
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }

        /// <summary>
        /// Follows the same steps as SynchroniserAllContactDb for a single contact. Because the
        /// post throws on failure, the contact is marked only after the server has answered 200.
        /// </summary>
        public void SynchroniserContactDb(ContactSocialDB contact)
        {

            try
            {

                //On récupére les fichier de la contact à synchroniser en base.
                List<FichierDB> fichierDBs = Globals.serviceDao.GetFichierContactDB(contact);
                ContactSocial contactSocial = Globals.ConvertirContactSocialDBToContactSocial(contact, fichierDBs);
                List<ContactSocial> contactSocials = new List<ContactSocial>();
                contactSocials.Add(contactSocial);

                PostContactSocial(contactSocials);

                // on passe la synchro à "True" 
                Globals.serviceDao.UpdateContactSocialSynchronise(contact);
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }


        /// <summary>
        /// Wraps the contacts together with the tablet id in a UtilisateurContactSocial and posts
        /// that object to /ContactSocial as one JSON body.
        /// </summary>
        private void PostContactSocial(List<ContactSocial> contactSocials)
        {


            RestResponse response = null;
            UtilisateurContactSocial utilisateurContactSocial = new UtilisateurContactSocial();
            utilisateurContactSocial.IdPortable = Globals.IdTablette;
            utilisateurContactSocial.contactSocials = contactSocials;

            try
            {
                string data = JsonConvert.SerializeObject(utilisateurContactSocial);
                 RestClient client = GetRestClient();
                var  request = new RestRequest("/ContactSocial", Method.Post);
                request.AddHeader("Content-Type", "application/json");
                request.RequestFormat = DataFormat.Json;
                request.AddParameter("application/json", data, ParameterType.RequestBody);
                // 300000 ms is five minutes, sixty times the 5000 ms of the other calls, giving
                // this batch post far longer to complete.
                request.Timeout = 300000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                response = client.Execute(request);

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    Erreur erreurSynchro = JsonConvert.DeserializeObject<Erreur>(response.Content);
                    throw new Exception(erreurSynchro.errorMessage);

                }
            }


            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Wraps the working days together with the tablet id in a SynchroJourneeTravail and sends
        /// them through PostSaisieHeure; any error reaches the caller.
        /// </summary>
        public void SynchroniserSaisieHeures(List<Journee> travails)
        {
            SynchroJourneeTravail synchroJournee = new SynchroJourneeTravail();
            try
            {
                synchroJournee.idPortable = Globals.IdTablette;
                synchroJournee.journeeTravails = travails;
                PostSaisieHeure(synchroJournee);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private Journee ConvertJourneeDBToJournee(JourneeTravailDB e)
        {
            Journee journee = new Journee();
            return null;
        }

        /// <summary>
        /// Posts the serialized SynchroJourneeTravail to /Journee; only a 200 answer counts as
        /// success, and any other status throws with the Erreur message.
        /// </summary>
        private void PostSaisieHeure(SynchroJourneeTravail synchroJournee)
        {

            try
            {
                string data = JsonConvert.SerializeObject(synchroJournee);
                RestClient client = GetRestClient();
                var request = new RestRequest("/Journee", Method.Post);
                request.AddHeader("Content-Type", "application/json");
                request.RequestFormat = DataFormat.Json;
                request.AddParameter("application/json", data, ParameterType.RequestBody);
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                RestResponse response = client.Execute(request);

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    Erreur erreurSynchro = JsonConvert.DeserializeObject<Erreur>(response.Content);
                    throw new Exception(erreurSynchro.errorMessage);

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Downloads this tablet's working days with a GET on /Journee, with the tablet id appended
        /// to the query string. A 200 body is deserialized into a list of Journee; any other status
        /// throws with the Erreur message.
        /// </summary>
        public List<Journee> GetJournees()
        {
            Erreur erreurSynchro = null;
            string resultat = null;

            try
            {
                RestClient client = GetRestClient();
                var request = new RestRequest("/Journee?idPortable=" + Globals.IdTablette, Method.Get);
                request.AddHeader("Content-Type", "application/json");
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                RestResponse response = client.Execute(request);

                List<Journee> journees = null;

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    resultat = response.Content;
                    journees = JsonConvert.DeserializeObject<List<Journee>>(resultat);
                }

                else
                {
                    erreurSynchro = JsonConvert.DeserializeObject<Erreur>(response.Content);
                    throw new Exception(erreurSynchro.errorMessage);
                }
                return journees;
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same pattern as GetJournees, applied to the excluded days on /JoursAExclure.
        /// </summary>
        public List<JoursExclu> GetJourneesExclues()
        {
            Erreur erreurSynchro = null;
            string resultat = null;

            try
            {
                RestClient client = GetRestClient();
                var request = new RestRequest("/JoursAExclure?idPortable=" + Globals.IdTablette, Method.Get);
                request.AddHeader("Content-Type", "application/json");
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                RestResponse response = client.Execute(request);

                List<JoursExclu> joursExclus = null;

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    resultat = response.Content;
                    joursExclus = JsonConvert.DeserializeObject <List<JoursExclu>> (resultat);
                }

                else
                {
                    erreurSynchro = JsonConvert.DeserializeObject<Erreur>(response.Content);
                    throw new Exception(erreurSynchro.errorMessage);
                }
                return joursExclus;
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Posts the excluded days to the same /JoursAExclure resource. Unlike the other posts, the
        /// tablet id travels in the query string and the body is the bare list, with no wrapper
        /// object.
        /// </summary>
        public void PostJourneesExclues(List<JoursExclu> joursExclus)
        {
            try
            {
                string data = JsonConvert.SerializeObject(joursExclus);
                RestClient client = GetRestClient();
                var request = new RestRequest("/JoursAExclure?idPortable=" + Globals.IdTablette, Method.Post);
                request.AddHeader("Content-Type", "application/json");
                request.RequestFormat = DataFormat.Json;
                request.AddParameter("application/json", data, ParameterType.RequestBody);
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                RestResponse response = client.Execute(request);

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    Erreur erreurSynchro = JsonConvert.DeserializeObject<Erreur>(response.Content);
                    throw new Exception(erreurSynchro.errorMessage);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Converts each local absence row with Globals.ConvertirAbscenceDbToAbscence, keeping list
        /// order, and sends all of them in one request. An empty list still posts an empty array,
        /// while a null list makes Select throw before any request is built.
        /// </summary>
        public void SynchroniserAbscences(List<AbscenceDB> abscences)
        {
            try
            {
                List<Abscence> listeAbscences = null;
                listeAbscences = abscences.Select(e => Globals.ConvertirAbscenceDbToAbscence(e)).ToList();

                PostAbscences(listeAbscences);
            }
            catch (Exception ex)
            {
                throw ex;

            }
        }

        /// <summary>
        /// Wraps the absences together with the tablet id in a DemandesAbscence and posts that
        /// object to /DemandeAbsence.
        /// </summary>
        private void PostAbscences(List<Abscence> abscences)
        {
            RestResponse response = null;
            DemandesAbscence demandesAbscence = new DemandesAbscence();
            demandesAbscence.IdPortable = Globals.IdTablette;
            demandesAbscence.Abscences = abscences;

            try
            {
                string data = JsonConvert.SerializeObject(demandesAbscence);
                RestClient client = GetRestClient();
                var request = new RestRequest("/DemandeAbsence", Method.Post);
                request.AddHeader("Content-Type", "application/json");
                request.RequestFormat = DataFormat.Json;
                request.AddParameter("application/json", data, ParameterType.RequestBody);
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                response = client.Execute(request);

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    Erreur erreurSynchro = JsonConvert.DeserializeObject<Erreur>(response.Content);
                    throw new Exception(erreurSynchro.errorMessage);
                }
            }


            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the absence requests back from /DemandeAbsence with a GET and returns them in the
        /// same DemandesAbscence shape that PostAbscences sends.
        /// </summary>
        public DemandesAbscence GetDemandesAbscence()
        {
            Erreur erreurSynchro = null;
            string resultat = null;

            try
            {
                RestClient client = GetRestClient();
                var request = new RestRequest("/DemandeAbsence?idPortable=" + Globals.IdTablette, Method.Get);
                request.AddHeader("Content-Type", "application/json");
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                RestResponse response = client.Execute(request);

                DemandesAbscence demandes = null;

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    resultat = response.Content;
                    demandes = JsonConvert.DeserializeObject<DemandesAbscence>(resultat);
                }

                else
                {
                    erreurSynchro = JsonConvert.DeserializeObject<Erreur>(response.Content);
                    throw new Exception(erreurSynchro.errorMessage);
                }
                return demandes;
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Test(string login)
        {
            try
            {
            }
            catch (Exception ex)
            {

                throw new Exception(ex.ToString());
            }

        }

        /// <summary>
        /// Asks the server to send a password reminder for the given address with a GET on
        /// /RecuperationMotDePasse. Uri.EscapeDataString turns "a+b@x" into "a%2Bb%40x", so a plus
        /// sign is not read as a space in the query. The method returns nothing; only a non-200
        /// answer has an effect, throwing with the Erreur message.
        /// </summary>
        public void DemandeEnvoiMotDePasse(string email)
        {
            try
            {
                string url = string.Format("/RecuperationMotDePasse?email={0}", Uri.EscapeDataString(email));
                                RestClient client = GetRestClient();
                var request = new RestRequest(url, Method.Get);
                request.AddHeader("Content-Type", "application/json");
                request.Timeout = 5000;

                if (!Globals.ConnexionOk)
                    throw new Exception("Pas de connexion internet");

                RestResponse response = client.Execute(request);

                string resultat =string.Empty;

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    resultat = response.Content;
                }

                else
                {
                    Erreur erreurSynchro = JsonConvert.DeserializeObject<Erreur>(response.Content);
                    throw new Exception(erreurSynchro.errorMessage);
                }

            }

            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
