using System;
using System.Threading.Tasks;
using MELRIREL.ENUMS;
using MELRIREL.UTILS;

namespace MELRIREL.BACKGROUNDSERVICE
{
    /// <summary>
    /// Runs a single polling loop that refreshes links and configuration, and in Perso mode also
    /// syncs days and absence requests, every five minutes.
    /// </summary>
    public class BackgroundService
    {
        private static bool isRunning;
        private static int boucle;

        /// <summary>
        /// Each Start numbers its loop; a loop started before ends at its next pass, so a second
        /// Start, or a Stop then Start during the wait, leaves one loop running.
        /// </summary>
        public static void Start()
        {
            isRunning = true;
            int numero = ++boucle;
            Task.Run(() => BackgroundTask(numero));
        }

        public static void Stop()
        {
            // The loop only sees this flag at the top of an iteration, so it can still finish the
            // current pass and its five-minute wait.
            isRunning = false;
        }

        private static async Task BackgroundTask(int numero)
        {
            while (isRunning && numero == boucle)
            {

                //Récupérer les liens internets 
                try
                {
                    // Each step has its own try so that one failure never stops the remaining
                    // steps or the loop.
                    Globals.serviceUtils.MettreAJoursLiens();
                }
                catch(Exception e) { }

                //Chargement du fichier de config 
                try
                {
                    Globals.serviceUtils.ChargerConfiguration();
                }
                catch(Exception e) { }
                

                // The sync steps only run in Perso mode; in Public mode only links and
                // configuration are refreshed.
                if (Globals.ModeConnexion == eModeConnexion.Perso)
                {
                    //Envoi des journées à exclure
                    try
                    {
                       Globals.serviceUtils.EnvoyerJourneesAExclure();
                    }
                    catch(Exception e) { }
                  

                    //Récupérer les journées sollicitées
                    try
                    {
                        Globals.serviceUtils.RecupererJourneeSollo();
                    }
                    catch (Exception e) { }

                    //Récupérer les demandes absence 
                    try
                    {
                        Globals.serviceUtils.RecupererDemandeAbsenceDeSollo();
                    }
                    catch (Exception e) { }
                }

                await Task.Delay(TimeSpan.FromMinutes(5));
            }
        }
    }
}
