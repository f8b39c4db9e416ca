/*
 * Holds app-wide static state and helpers: the DAO, sync and utility service instances, connection
 * mode, minimum dates and tablet Id, plus fixed connection, version and database name values.
 * Callers must assign serviceDao before using the registration checks, the dossier and working-day
 * conversions, or the value converters that read it through this class. The conversions map SQLite
 * rows (AbscenceDB, JourneeTravailDB, DossierDB, FichierDB, ContactSocialDB) to the objects used
 * elsewhere, and they resolve absence moments through the fixed period list in both directions.
 * The remaining helpers wrap the camera plugin and the Essentials file picker, passing a null
 * picker result back as null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using MELRIREL.ENTITE;
using MELRIREL.TABLES;
using MELRIREL.SERVICES;
using MELRIREL.ENUMS;
using static Xamarin.Essentials.Permissions;
using Plugin.DeviceInfo;
using MELRIREL.Dao;

namespace MELRIREL.UTILS
{
    public static class Globals
    {
        /// <summary>
        /// Backing store for serviceDao. While it is null, EstInscrit and EstAuthorise return
        /// false, and the helpers that look up dossiers either fall back or throw.
        /// </summary>
        private static ServiceDao _serviceDao;
        private static ServiceSynchro _serviceSynchro;
        private static ServiceUtils _serviceUtils;

        /// <summary>
        /// The interim job types of eTypeEmploi.
        /// </summary>
        public enum TypeEmploiEnum
        {
            /// <summary>
            /// These values must match the integers stored in JourneeTravailDB.TypeEmploi, because
            /// TempsTotalTravailConverter casts these members to int and compares them with that
            /// field.
            /// </summary>
            SERVICE = 6,
            CONDUITE = 7,
            RENFORT = 8
        }

        /// <summary>
        /// Fixed value with no setter, so every read returns the same base address.
        /// </summary>
        public static string UrlWebService
        {
            get
            {
                return "http://server.example:1029";
            }
        }

        public static string Version
        {
            get
            {
                return "Version 2.1.3";
            }
        }
        //*************************************************************************************************
        private static string _idTablette;

        /// <summary>
        /// Plain static storage with no validation; null until a caller sets it.
        /// </summary>
        public static string IdTablette
        {
            get { return _idTablette; }
            set { _idTablette = value; }
        }

        //********************************************************************************************
        public static string NomDataBase
        {
            get
            {
                return "MELRIRELDB_57.db3";
            }
        }
        //********************************************************************************************
        private static bool _estInscrit;

        /// <summary>
        /// Both minimum dates stay at DateTime.MinValue until they are set, because no initializer
        /// assigns them.
        /// </summary>
        private static DateTime _MinDatehistorique;
        private static DateTime _MinDateAbsence;
        private static string _LienCharte;
        private static string _LienLivretAccueil;
        private static string _LienReglement;
        private static string _LienQuizz;
        private static eModeConnexion _eModeConnexion;

        private static string _Version;

        public static eModeConnexion ModeConnexion
        {
            get { return _eModeConnexion; }
            set { _eModeConnexion = value; }
        }

        public static DateTime MinDatehistorique
        {
            get
            {
                return _MinDatehistorique;
            }
            set
            {
                _MinDatehistorique = value;
            }
        }

        public static DateTime MinDateAbsence
        {
            get
            {
                return _MinDateAbsence;
            }
            set
            {
                _MinDateAbsence = value;
            }
        }

        /// <summary>
        /// The DAO is queried on every read and the result is not cached; any exception, including
        /// one from serviceDao not yet being assigned, yields false.
        /// </summary>
        public static bool EstInscrit
        {
            get
            {
                bool _existeUser = false;
                try
                {
                    _existeUser = _serviceDao.EstInscrit();
                }
                catch (Exception er)
                {
                }

                return _existeUser;
            }
        }

        /// <summary>
        /// Same pattern as EstInscrit: a fresh DAO call on each read, and false on any exception.
        /// </summary>
        public static bool EstAuthorise
        {
            get
            {
                bool _estAuthorise = false;
                try
                {
                    _estAuthorise = _serviceDao.EstAuthorise();
                }
                catch (Exception er)
                {
                }

                return _estAuthorise;
            }
        }

        public static ServiceUtils serviceUtils
        {
            get
            {
                return _serviceUtils;
            }
            set
            {
                _serviceUtils = value;
            }

        }

        /// <summary>
        /// No null check on set; the helpers below and the value converters read the DAO through
        /// this property at the moment they are called.
        /// </summary>
        public static ServiceDao serviceDao
        {
            get
            {
                return _serviceDao;
            }
            set
            {
                _serviceDao = value;
            }

        }

        public static ServiceSynchro serviceSynchro
        {
            get
            {
                return _serviceSynchro;
            }
            set
            {
                _serviceSynchro = value;
            }
        }

        /// <summary>
        /// True only for NetworkAccess.Internet. ConstrainedInternet, Local, None and Unknown all
        /// give false, and the state is read fresh on each access.
        /// </summary>
        public static bool ConnexionOk
        {
            get
            {
                return Connectivity.NetworkAccess == NetworkAccess.Internet;
            }
        }

        /// <summary>
        /// Throws before any capture UI opens when the device has no camera or cannot take photos;
        /// exceptions from the plugin are rethrown to the caller.
        /// </summary>
        public async static Task<MediaFile> PrendreUnePhoto()
        {
            MediaFile file = null;
            try
            {
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    throw new Exception("Camera non disponible");

                 // PhotoSize.Custom with CustomPhotoSize 25 resizes the image to 25 percent of
                 // full size, and CompressionQuality 80 is on the plugin's 0–100 scale. Every
                 // capture uses the same Directory and Name.
                 file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    PhotoSize=PhotoSize.Custom,
                    CustomPhotoSize=25,  
                    CompressionQuality=80,
                    Directory = "Sample",
                    Name = "test.jpg"
                });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return file;
        }

        /// <summary>
        /// Copies only DateMessage, Message and, for each file, its name and Base64 content. When
        /// the list is null or empty, fichiers is left unassigned on the new object.
        /// </summary>
        public static ContactSocial ConvertirContactSocialDBToContactSocial(ContactSocialDB contactSocial, List<FichierDB> fichiers)
        {
            ContactSocial _contactSocial = new ContactSocial();
            _contactSocial.DateMessage = contactSocial.DateMessage;
            _contactSocial.Message = contactSocial.Message;
            if (fichiers != null && fichiers.Count > 0)
                _contactSocial.fichiers = fichiers.Select(e =>
                                        new Fichier { NomFichier = e.NomFichier, Base64Fichier = e.Base64Fichier }).ToList();

            return _contactSocial;
        }

        /// <summary>
        /// Wraps the same FichierDB instances without copying them; a null list throws at the
        /// foreach.
        /// </summary>
        public static ObservableCollection<FichierDB> ConvertListFichierDBToObservableCollectionFichierDB(List<FichierDB> lst)
        {
            ObservableCollection<FichierDB> _lstRetour = new ObservableCollection<FichierDB>();
            foreach (FichierDB item in lst)
            {
                _lstRetour.Add(item);
            }
            return _lstRetour;
        }

        /// <summary>
        /// Unlike the reverse helper, this builds new FichierDB objects that carry only NomFichier
        /// and Base64Fichier, so every other property keeps its default. A null collection throws.
        /// </summary>
        public static List<FichierDB> ConvertObservableCollectionFichierDBToListFichierDB(ObservableCollection<FichierDB> lst)
        {
            List<FichierDB> _lstRetour = lst.Select(e =>
                                    new FichierDB { NomFichier = e.NomFichier, Base64Fichier = e.Base64Fichier }).ToList();
            return _lstRetour;
        }

        /// <summary>
        /// Builds a Journee from a stored day row, adding the dossier's Dcod and grouping the
        /// stored times into four TempsTravail spans for morning, afternoon and the two driving
        /// periods.
        /// </summary>
        public static Journee ConvertirJourneeTravailDBToJourneeTravail(JourneeTravailDB journeeTravailDB)
        {
            Journee _journee = null;
            List<InformationChargement> informationChargementsMatin = null;
            InformationChargement informationChargementMatin = null;
            List<InformationChargement> informationChargementsSoir = null;
            InformationChargement informationChargementSoir = null;
            TempsTravail heureMatin = null;
            TempsTravail heureApresMidi = null;
            TempsTravail conduiteMatin = null;
            TempsTravail conduiteSoir = null;
            DossierDB dossierDB = null;

            string _dcod = string.Empty;
            try
            {
                // If the lookup throws, including when it returns null and Dcod is then read, Dcod
                // stays empty and the conversion carries on.
                dossierDB=serviceDao.GetDossierById(journeeTravailDB.IdDossier);
                _dcod = dossierDB.Dcod;
            }
            catch(Exception ex)
            {

            }
            //Si le chargement du matin est saisi
            if (journeeTravailDB.TempsAdditionnelMatin > 0)
            {
                // Reached only when TempsAdditionnelMatin is above zero, and the evening block
                // follows the same rule. Each list then holds exactly two entries, one from the
                // plain fields and one from the fields ending in 1, with a null quantity read as
                // 0; otherwise the list stays null. Example: extra times of 15 and 0 give a
                // two-item morning list and a null evening list.
                informationChargementsMatin = new List<InformationChargement>();
                informationChargementMatin = new InformationChargement()
                {
                    IdUnite = journeeTravailDB.IdUniteChargementMatin,
                    Quantite = journeeTravailDB.QuantiteChargementMatin ?? 0,
                    Commentaire = journeeTravailDB.CommentaireChargementMatin
                };
                informationChargementsMatin.Add(informationChargementMatin);
                informationChargementMatin = new InformationChargement()
                {
                    IdUnite = journeeTravailDB.IdUniteChargementMatin1,
                    Quantite = journeeTravailDB.QuantiteChargementMatin1 ?? 0,
                    Commentaire = journeeTravailDB.CommentaireChargementMatin1
                };
                informationChargementsMatin.Add(informationChargementMatin);
            }

            //Si le chargement du soir est saisi
            if (journeeTravailDB.TempsAdditionnelSoir > 0)
            {
                informationChargementsSoir = new List<InformationChargement>();
                informationChargementSoir = new InformationChargement()
                {
                    IdUnite = journeeTravailDB.IdUniteChargementSoir,
                    Quantite = journeeTravailDB.QuantiteChargementSoir ?? 0,
                    Commentaire = journeeTravailDB.CommentaireChargementSoir
                };
                informationChargementsSoir.Add(informationChargementSoir);
                informationChargementSoir = new InformationChargement()
                {
                    IdUnite = journeeTravailDB.IdUniteChargementSoir1,
                    Quantite = journeeTravailDB.QuantiteChargementSoir1 ?? 0,
                    Commentaire = journeeTravailDB.CommentaireChargementSoir1
                };
                informationChargementsSoir.Add(informationChargementSoir);
            }
            //heure matin
            heureMatin = new TempsTravail()
            {
                Debut = journeeTravailDB.DebutMatin,
                commentaireDebut = journeeTravailDB.commentaireDebutMatin,
                Fin = journeeTravailDB.FinMatin,
                commentaireFin = journeeTravailDB.commentaireFinMatin
            };

            //heure apres midi
            heureApresMidi = new TempsTravail()
            {
                Debut = journeeTravailDB.DebutAprem,
                commentaireDebut = journeeTravailDB.commentaireDebutAprem,
                Fin = journeeTravailDB.FinAprem,
                commentaireFin = journeeTravailDB.commentaireFinAprem
            };
            //heure de conduite matin
            conduiteMatin = new TempsTravail()
            {
                Debut = journeeTravailDB.DebutConduiteMatin,
                Fin = journeeTravailDB.FinConduiteMatin
            };

            // Like conduiteMatin, only Debut and Fin are set; the driving spans carry no comments.
            conduiteSoir = new TempsTravail()
            {
                Debut = journeeTravailDB.DebutConduiteSoir,
                Fin = journeeTravailDB.FinConduiteSoir
            };

            // The absence flags are the negation of the stored work flags, so EstTravailMidi false
            // sets AbsenceAprem true. The loading lists passed here are null when no extra time
            // was entered.
            _journee = new Journee()
            {
                Date = journeeTravailDB.Date,
                typeJourne = journeeTravailDB.TypeEmploi,
                Commentaire = journeeTravailDB.Commentaire,
                idVilleChantier = journeeTravailDB.IdVille,
                Dcod= _dcod,
                CommentaireVilleChantier = journeeTravailDB.CommentaireVille,
                TempsAdditionnelMatin = journeeTravailDB.TempsAdditionnelMatin,
                TempsAdditionnelSoir = journeeTravailDB.TempsAdditionnelSoir,
                informationChargementsMatin = informationChargementsMatin,
                informationChargementsSoir = informationChargementsSoir,
                PauseRepas = journeeTravailDB.PauseRepas,
                SurChantier = journeeTravailDB.SurChantier,
                HeureMatin = heureMatin,
                HeureApresMidi = heureApresMidi,
                ConduiteMatin = conduiteMatin,
                ConduiteSoir = conduiteSoir,
                AbsenceMatin = !journeeTravailDB.EstTravailMatin,
                AbsenceAprem = !journeeTravailDB.EstTravailMidi
            };

            return _journee;
        }

        /// <summary>
        /// Returns null, not an empty list, when the DAO gives null or no rows; a filter with no
        /// matches gives an empty list.
        /// </summary>
        public static List<DossierDB> GetDossierVehiculeRoutier()
        {
            List<DossierDB> dossierDBs = null;

            try
            {
                List<DossierDB> _dossierDBs = null;
                _dossierDBs = serviceDao. GetDossiers();
                if (_dossierDBs != null && _dossierDBs.Count > 0)
                {
                    // Keeps rows whose Dtyp exactly equals the vehicle type text (case-sensitive)
                    // and that have Db2 or Db3 set. It returns formatted copies rather than the
                    // stored objects, sorted by Dt9. A row with a null Dtyp throws, and the
                    // exception reaches the caller.
                    dossierDBs = _dossierDBs.Where(x => x.Dtyp.Equals("Véhicule routier") && (x.Db2 || x.Db3))
                            .Select(x => FormaterDossierDb(x))
                            .OrderBy(x => x.Dt9).ToList();
                }
            }
            catch(Exception er)
            {
                throw er;
            }

            return dossierDBs;
        }

        /// <summary>
        /// Returns a new DossierDB that copies only the fields listed here, so any other field
        /// keeps its default. LibelleFormate joins four 10-character columns ("N°" plus Dt9, then
        /// Dcod, Dlib and Dt1), so it is always 40 characters long.
        /// </summary>
        public static DossierDB FormaterDossierDb(DossierDB dossierDB)
        {
            DossierDB dossierFormate = new DossierDB
            {
                Dcod = dossierDB.Dcod,
                Db2 = dossierDB.Db2,
                Db3 = dossierDB.Db3,
                Dlib = dossierDB.Dlib,
                Dn1 = dossierDB.Dn1,
                Dt1 = dossierDB.Dt1,
                Dt9 = dossierDB.Dt9,
                Dtyp = dossierDB.Dtyp,
                Id = dossierDB.Id,
                LibelleFormate = CompleterChaine("N°" + dossierDB.Dt9, 10) + CompleterChaine(dossierDB.Dcod, 10) + CompleterChaine(dossierDB.Dlib, 10) + CompleterChaine(dossierDB.Dt1, 10)
            };

            return dossierFormate;
        }

        /// <summary>
        /// Forces a string to exactly longueurMax characters. With 10, "AB12" gets 6 trailing
        /// spaces, a 12-character value keeps its first 10 characters, and null or empty gives 10
        /// spaces.
        /// </summary>
        private static string CompleterChaine(string chaine, int longueurMax)
        {
            if (string.IsNullOrEmpty(chaine))
            {
                return new string(' ', longueurMax);
            }
            else if (chaine.Length >= longueurMax)
            {
                return chaine.Substring(0, longueurMax);
            }
            else
            {
                return chaine.PadRight(longueurMax);
            }
        }

        /// <summary>
        /// Returns null when no registration is stored. When the DAO throws, the empty object
        /// created first is returned.
        /// </summary>
        public static InfoPortable GetInfoPortable()
        {
            InfoPortable infoPortable = null;
            try
            {
                infoPortable = new InfoPortable();
                infoPortable = serviceDao.GetInfoPortable();

                return infoPortable;
            }
            catch (Exception err)
            {
                return infoPortable;
            }

        }

        /// <summary>
        /// Builds a fresh list on each call. Ids 1 to 4 are the values stored in
        /// AbscenceDB.MomentDebut and MomentFin, and the labels are the values Abscence carries, so
        /// both conversions below need the Ids and labels to stay unique and in step.
        /// </summary>
        public static List<Choix> GetListPeriodeAbscences()
        {
            List<Choix> choix = null;

            choix = new List<Choix>()
            {
                new Choix
                {
                    Id =1,
                    Libelle="Fin de matinée"
                },new Choix
                {
                    Id =2,
                    Libelle="Fin de journée"
                },new Choix
                {
                    Id =3,
                    Libelle="Reprise au matin"
                },new Choix
                {
                    Id =4,
                    Libelle="Reprise début d'après-midi"
                }
            };
            return choix;
        }

        /// <summary>
        /// The Ids come from the etypeReponseDemandeAbscence members, so a stored int casts
        /// straight back to the enum.
        /// </summary>
        public static List<Choix> GetListChoixReponseAbscence()
        {
            List<Choix> choix = null;

            choix = new List<Choix>()
            {
                new Choix
                {
                    Id = (int)etypeReponseDemandeAbscence.Mail,
                    Libelle="Mail (recommandé)"
                },new Choix
                {
                    Id = (int)etypeReponseDemandeAbscence.Sms,
                    Libelle="SMS"
                },new Choix
                {
                    Id = (int)etypeReponseDemandeAbscence.Papier,
                    Libelle="Papier"
                }
            };
            return choix;
        }

        /// <summary>
        /// Each stored moment Id is turned into its label, and an Id outside 1 to 4 makes First
        /// throw InvalidOperationException. Example: MomentDebut 2 gives "Fin de journée". Motif,
        /// Statut, Enum, Id and EstSynchronise are not carried into the result, and typeReponse is
        /// cast without a range check.
        /// </summary>
        public static Abscence ConvertirAbscenceDbToAbscence(AbscenceDB abscencedb)
        {
            Abscence abscence = new Abscence
            {
                DateDebut = abscencedb.DateDebut,
                MomentDebut = GetListPeriodeAbscences().Where(e => e.Id == abscencedb.MomentDebut).Select(e => e.Libelle).First(),
                DateFin = abscencedb.DateFin,
                MomentFin = GetListPeriodeAbscences().Where(e => e.Id == abscencedb.MomentFin).Select(e => e.Libelle).First(),
                nbCongeAnnuel = abscencedb.nbCongeAnnuel,
                nbJRTT = abscencedb.nbJRTT,
                nbSansSolde = abscencedb.nbSansSolde,
                nbCongeExceptionnel= abscencedb.nbCongeExceptionnel,
                typeReponse = (etypeReponseDemandeAbscence)abscencedb.typeReponse,
                TextSaisi = abscencedb.TextSaisi,
                CommentaireLibre = abscencedb.CommentaireLibre
            };

            return abscence;
        }

        /// <summary>
        /// Labels are matched exactly and with case, so an unknown or null label makes First throw.
        /// Example: "Reprise au matin" gives 3. Id is left at 0 and EstSynchronise at false on the
        /// new row.
        /// </summary>
        public static AbscenceDB ConvertirAbscenceToAbscenceDB(Abscence abscence)
        {
            AbscenceDB abscenceDB = new AbscenceDB
            {
                DateDebut = abscence.DateDebut,
                MomentDebut = GetListPeriodeAbscences().Where(e => e.Libelle.Equals(abscence.MomentDebut)).Select(e => e.Id).First(),
                DateFin = abscence.DateFin,
                MomentFin = GetListPeriodeAbscences().Where(e => e.Libelle.Equals(abscence.MomentFin)).Select(e => e.Id).First(),
                nbCongeAnnuel = abscence.nbCongeAnnuel,
                nbJRTT = abscence.nbJRTT,
                nbSansSolde = abscence.nbSansSolde,
                nbCongeExceptionnel=abscence.nbCongeExceptionnel,
                typeReponse = (int)abscence.typeReponse,
                TextSaisi = abscence.TextSaisi,
                CommentaireLibre = abscence.CommentaireLibre,
                Motif=abscence.Motif,
                Statut=abscence.Statut,
                Enum=abscence.Enum
            };

            return abscenceDB;
        }

        /// <summary>
        /// Opens the multi-file picker with no type filter. A null picker result comes back as
        /// null, and null entries are dropped lazily, when the result is enumerated.
        /// </summary>
        public async static Task<IEnumerable<FileResult>> SelectionnerFichiers()
        {
            IEnumerable<FileResult> result = await FilePicker.PickMultipleAsync(new PickOptions
            {
                PickerTitle = "Selectionner fichiers",
                FileTypes = null
            });
            IEnumerable<FileResult> fichiersNonNuls = result?.Where(fichier => fichier != null);
            return fichiersNonNuls;
        }

        /// <summary>
        /// Single-file version; it returns the picker result unchanged, which can be null.
        /// </summary>
        public async static Task<FileResult> SelectionnerFichier()
        {
            FileResult result = await FilePicker.PickAsync(new PickOptions
            {
                PickerTitle = "Selectionner fichiers",
                FileTypes = null
            });
            return result;
        }

        /// <summary>
        /// Same null handling as SelectionnerFichiers, restricted to image types.
        /// </summary>
        public async static Task<IEnumerable<FileResult>> SelectionnerFichiersDepuisGallerie()
        {
            IEnumerable<FileResult> result = await FilePicker.PickMultipleAsync(new PickOptions
            {
                PickerTitle = "Selectionner images",
                FileTypes=FilePickerFileType.Images
             });
            IEnumerable<FileResult> fichiersNonNuls = result?.Where(fichier => fichier != null);
            return fichiersNonNuls;
        }

        /// <summary>
        /// Single-image version of the gallery picker; the result is returned unchanged.
        /// </summary>
        public async static Task<FileResult> SelectionnerFichierDepuisGallerie()
        {
            FileResult result = await FilePicker.PickAsync(new PickOptions
            {
                PickerTitle = "Selectionner images",
                FileTypes = FilePickerFileType.Images
            });
            return result;
        }
    }
}
