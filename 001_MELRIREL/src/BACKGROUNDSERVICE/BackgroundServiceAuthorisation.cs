/*
 * Runs a background loop that compares the phone record stored on the device
 * (Globals.GetInfoPortable) with the one the web service returns (Globals.serviceSynchro). It acts
 * only in Perso connection mode, on the first pass and then every two minutes. Depending on which
 * side knows the phone, it writes a new registration through
 * Globals.serviceDao.InscriptionPortable and stores the read links with GererLien. When the web
 * marks a known phone as not authorised, it shows an alert and ends the process. Start and Stop
 * share the static isRunning flag and boucle counter with the loop, which checks both before each
 * pass.
 */
using System;
using System.Threading.Tasks;
using MELRIREL.ENTITE;
using MELRIREL.UTILS;
using Xamarin.Essentials;
using MELRIREL.ENUMS;
using MELRIREL.TABLES;

namespace MELRIREL.BACKGROUNDSERVICE
{
    public class BackgroundServiceAuthorisation
    {
        /// <summary>
        /// Set by Start and cleared by Stop. A running loop sees the change only at its next check,
        /// which can be up to two minutes later.
        /// </summary>
        private static bool isRunning;
        /// <summary>
        /// Counts Start calls. A loop whose number no longer equals this value ends at its next
        /// check.
        /// </summary>
        private static int boucle;

        public static void Start()
        {
            isRunning = true;
            // As with the other service, each Start numbers its loop, and a loop started before
            // ends at its next pass.
            int numero = ++boucle;
            // The task is not awaited, so Start returns at once while the loop runs on a
            // thread-pool thread.
            Task.Run(() => BackgroundTask(numero));
        }

        /// <summary>
        /// Only clears the flag and does not cancel the current delay, so a loop stops only after
        /// its wait ends.
        /// </summary>
        public static void Stop()
        {
            isRunning = false;
        }

        /// <summary>
        /// Each pass chooses one of three cases. If the web knows the phone and a local record
        /// exists, it updates the record or warns. If the web knows the phone and there is no local
        /// record, it copies the web record. If the web does not know the phone, it may rewrite an
        /// authorised local record.
        /// </summary>
        private static async Task BackgroundTask(int numero)
        {
            while (isRunning && numero == boucle)
            {
                //Vérifier si le smartphone est autorisé
                if (Globals.ModeConnexion == eModeConnexion.Perso)
                {
                    // This outer try also covers GetInfoPortable. If reading the local record
                    // throws, the whole pass is skipped.
                    try
                    {
                        //Informations du portables 
                        InfoPortable infoPortable = Globals.GetInfoPortable();
                        // This stays null when the web side does not know the phone; if the
                        // InformationPortable call throws, the check for this pass is skipped.
                        InfoPortable infoPortableWS = null;

                        //Récupération des information du portable 
                        
                        bool retour = false;
                        // If EstAuthorise or InformationPortable throws, the whole check for this
                        // pass is skipped and the loop waits two minutes.
                        try
                        {
                            //Retour Authorisation 
                            retour = Globals.serviceSynchro.EstAuthorise();

                            //Informations du portable
                            // The first argument is always 0 here, so the phone is only looked up
                            // by Globals.IdTablette.
                            infoPortableWS = Globals.serviceSynchro.InformationPortable(0, Globals.IdTablette);

                            //Si le portable existe dans la base de donnée
                            if (infoPortableWS != null)
                            {
                                //Si ils ont déjà été enregistrés avec succès 
                                if (infoPortable != null)
                                {
                                    /* Cas quand authorisation n'est pas actif  puis l'authorisation du smartphone et tablette actif   ou bien tablette à concerver l'authorisation pour la prochaine fois*/
                                    if (!infoPortable.EstAutorise && infoPortableWS.EstAutorise)
                                    {
                                        // This runs when the local record is not authorised but
                                        // the web now authorises the phone. For example, with
                                        // local EstAutorise false and web true, the record written
                                        // keeps the local identity, type and date fields. It takes
                                        // Email and MotPassePortable from the web, with EstInscrit
                                        // and EstAutorise both true.
                                        InscriptionPortableDB inscription = new InscriptionPortableDB
                                        {
                                            IdPortable = infoPortable.IdPortable,
                                            NomUser = infoPortable.NomProprio.Trim(),
                                            PrenomUser = infoPortable.PrenomProprio.Trim(),
                                            TelephoneUser = infoPortable.TelProprio,
                                            Email = infoPortableWS.Email,
                                            MotPassePortable = infoPortableWS.MotPassePortable,
                                            EstInscrit = true,
                                            Ctyp = infoPortable.Ctyp,
                                            EstForfaitJour = infoPortable.EstForfaitJour,
                                            EstAutorise = true, //Cas quand authorisation est autorisé
                                            DateEmbauche = infoPortable.DateEmbauche,
                                            Fonction = infoPortable.Fonction,
                                            TempsPauseDejeuner = infoPortable.TempsPauseDejeuner
                                        };


                                        //Mettre à jours les donnés 
                                        try
                                        {
                                            // Both DAO calls share one try. If InscriptionPortable
                                            // throws, GererLien is skipped and the links are not
                                            // stored on this pass.
                                            Globals.serviceDao.InscriptionPortable(inscription);
                                            // The links stored here come from the web record, not
                                            // the local one.
                                            Globals.serviceDao.GererLien(infoPortableWS.LiensLu);
                                        }
                                        catch (Exception e) { }
                                    }

                                    /* cas quand l'authorisation n est pas accepter coter web */
                                    if (!infoPortableWS.EstAutorise)
                                    {

                                        // The main-thread action only queues the alert with
                                        // BeginInvokeOnMainThread and returns. The await therefore
                                        // ends before the user answers, and the loop goes on to
                                        // its two-minute wait. If the web still refuses the phone
                                        // on the next pass, another alert is queued.
                                        await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() =>
                                        {
                                            string title = "MELRIREL";
                                            // The local owner name is used here. This alert fires
                                            // on every pass where the web refuses the phone,
                                            // whatever the local EstAutorise value is.
                                            string message = infoPortable.NomProprio + System.Environment.NewLine + "Vous n'êtes pas autorisés à utiliser l'application";

                                            // Exécute le code sur le thread principal
                                            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () =>
                                            {   
                                                // Affiche votre popup
                                                await App.Current.MainPage.DisplayAlert(title, message, "OK");
                                                // The process ends only after the user taps OK, with
                                                // exit code 0.
                                                Environment.Exit(0);
                                            });
                                        });
                                    }
                                }
                                else
                                {
                                    //Prend les informations du portable sur le web 
                                    InscriptionPortableDB inscription = new InscriptionPortableDB
                                    {
                                        IdPortable = infoPortableWS.IdPortable,
                                        NomUser = infoPortableWS.NomProprio.Trim(),
                                        PrenomUser = infoPortableWS.PrenomProprio.Trim(),
                                        TelephoneUser = infoPortableWS.TelProprio,
                                        Email = infoPortableWS.Email,
                                        MotPassePortable = infoPortableWS.MotPassePortable,
                                        EstInscrit = true,
                                        Ctyp = infoPortableWS.Ctyp,
                                        EstForfaitJour = infoPortableWS.EstForfaitJour,
                                        EstAutorise = infoPortableWS.EstAutorise,
                                        DateEmbauche = infoPortableWS.DateEmbauche,
                                        Fonction = infoPortableWS.Fonction,
                                        TempsPauseDejeuner = infoPortableWS.TempsPauseDejeuner
                                    };
                                    // With no local record, every field is copied from the web,
                                    // including EstAutorise. The record is written before the
                                    // authorisation check below, even when the web refuses the
                                    // phone.
                                    try
                                    {
                                        // As above, a failure here also skips GererLien, but the
                                        // authorisation check below still runs.
                                        Globals.serviceDao.InscriptionPortable(inscription);
                                        Globals.serviceDao.GererLien(infoPortableWS.LiensLu);
                                    }
                                    catch (Exception e) { }

                                    /* cas quand l'authorisation n est pas accepter coter web */
                                    if (!infoPortableWS.EstAutorise)
                                    {

                                        // This is the same queue-then-return pattern as the
                                        // earlier alert. The loop keeps running until the user
                                        // taps OK.
                                        await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(() =>
                                        {
                                            string title = "MELRIREL";
                                            // The web owner name is used because no local record
                                            // exists in this branch.
                                            string message = infoPortableWS.NomProprio + System.Environment.NewLine + "Vous n'êtes pas autorisés à utiliser l'application";

                                            // Exécute le code sur le thread principal
                                            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(async () =>
                                            {
                                                // Affiche votre popup
                                                await App.Current.MainPage.DisplayAlert(title, message, "OK");
                                                // The process exits here only after the user
                                                // dismisses the alert.
                                                Environment.Exit(0);
                                            });
                                        });
                                    }
                                }
                            }
                            else
                            {
                                //Si il a été déjà enregistré avec succès 
                                if (infoPortable != null)
                                {
                                    // The web does not know the phone. A local record that is
                                    // authorised is rewritten with EstInscrit false and
                                    // EstAutorise kept true. A local record that is not authorised
                                    // is left unchanged, and no alert is shown in either case.
                                    if (infoPortable.EstAutorise)
                                    {
                                        // Every field comes from the local record, so only
                                        // EstInscrit changes from what GetInfoPortable returned.
                                        InscriptionPortableDB inscription = new InscriptionPortableDB
                                        {
                                            IdPortable = infoPortable.IdPortable,
                                            NomUser = infoPortable.NomProprio.Trim(),
                                            PrenomUser = infoPortable.PrenomProprio.Trim(),
                                            TelephoneUser = infoPortable.TelProprio,
                                            Email = infoPortable.Email,
                                            MotPassePortable = infoPortable.MotPassePortable,
                                            EstInscrit = false,
                                            Ctyp = infoPortable.Ctyp,
                                            EstForfaitJour = infoPortable.EstForfaitJour,
                                            EstAutorise = infoPortable.EstAutorise,
                                            DateEmbauche = infoPortable.DateEmbauche,
                                            Fonction = infoPortable.Fonction,
                                            TempsPauseDejeuner = infoPortable.TempsPauseDejeuner
                                        };
                                        try
                                        {
                                            // If this write throws, the local links are not passed
                                            // to GererLien on this pass.
                                            Globals.serviceDao.InscriptionPortable(inscription);
                                            // The links come from the local record because the web
                                            // returned nothing.
                                            Globals.serviceDao.GererLien(infoPortable.LiensLu);
                                        }
                                        catch (Exception e) { }
                                    }
                                }
                            }



                        }
                        catch (Exception e) { }

                        // The variable is declared inside the loop, so each pass starts with a
                        // fresh web lookup.
                        infoPortableWS = null;
                    }
                    catch (Exception e) { }
                }

                /*vérification chaque 2min*/
                await Task.Delay(TimeSpan.FromMinutes(2));
            }
        }
    }

}
