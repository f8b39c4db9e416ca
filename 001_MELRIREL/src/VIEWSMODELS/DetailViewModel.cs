using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using MELRIREL.ENTITE;
using MELRIREL.ENUMS;
using MELRIREL.TABLES;
using MELRIREL.UTILS;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;

namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// View model of the breakdown report on one job file (DetailPage): date, breakdown type or
    /// material, comment and photos, saved as a PanneDB and then sent.
    /// </summary>
    public class DetailViewModel : BaseViewModel
    {
        private DossierDB dossier;
        private DateTime _DatePanne;
        private TypePanneDossierDB _PanneSelected;
        private string _DetaitMateriel;
        private string _Commentaire;

        public string Title { get; private set; }
        public ObservableCollection<TypePanneDossierDB> Pannes { get; private set; }
        public ObservableCollection<FichierDB> Fichier { get; private set; }

        /// <summary>
        /// True for a file with its own reference: the XAML then shows the breakdown type list.
        /// False for the no-reference file ST00000: the XAML then shows the material entry.
        /// </summary>
        public bool EstSt000 { get; private set; }

        public bool EstVisibleSelonModeConnexion
        {
            get
            {
                return Globals.ModeConnexion == eModeConnexion.Perso;
            }
        }

        public DateTime DatePanne
        {
            get { return _DatePanne; }
            set
            {
                _DatePanne = value;
                OnPropertyChanged();
            }
        }

        public TypePanneDossierDB PanneSelected
        {
            get { return _PanneSelected; }
            set
            {
                _PanneSelected = value;
                OnPropertyChanged();
            }
        }

        public string DetaitMateriel
        {
            get { return _DetaitMateriel; }
            set
            {
                _DetaitMateriel = value;
                OnPropertyChanged();
            }
        }

        public string Commentaire
        {
            get { return _Commentaire; }
            set
            {
                _Commentaire = value;
                OnPropertyChanged();
            }
        }

        public DetailViewModel(DossierDB dossier)
        {
            this.dossier = dossier;
            Title = dossier.Dtyp + " " + dossier.Dlib;
            DatePanne = DateTime.Today;
            EstSt000 = dossier.Dcod != "ST00000";
            Fichier = new ObservableCollection<FichierDB>();
            Pannes = new ObservableCollection<TypePanneDossierDB>(Globals.serviceDao.GetTypePanneSelonTypeDossier(dossier.Dtyp));
            // Even when the list is hidden (ST00000) the report needs a type, because the
            // breakdown readers join on it.
            if (Pannes.Count > 0)
                PanneSelected = Pannes[0];
        }

        public async Task PrendrePhoto()
        {
            try
            {
                await AjouterPhoto(Fichier);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task SelectionnerFichierGallerie(bool plusieurs)
        {
            try
            {
                await AjouterFichiers(Fichier, plusieurs, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void SupprimerFichier(FichierDB fichier)
        {
            try
            {
                Fichier.Remove(fichier);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public PanneDB Sauvegarder()
        {
            try
            {
                if (Globals.serviceDao.EstObligatoireCommentairePanne(PanneSelected.idext) && string.IsNullOrWhiteSpace(Commentaire))
                    throw new Exception("Le commentaire est obligatoire pour ce type de panne");

                PanneDB panne = new PanneDB
                {
                    idDossierDB = dossier.Id,
                    idPanne = PanneSelected.id,
                    datePanne = DatePanne,
                    DetaitMateriel = DetaitMateriel,
                    Commentraire = Commentaire,
                    DateSaisie = DateTime.Now
                };
                return Globals.serviceDao.SauvegarderPanne(panne, Globals.ConvertObservableCollectionFichierDBToListFichierDB(Fichier));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends the saved report, reloaded with its files, and marks it as sent only when the
        /// server call did not throw.
        /// </summary>
        public void Synchroniser(PanneDB panne)
        {
            try
            {
                Globals.serviceSynchro.SynchroniserPanne(Globals.serviceDao.GetPanne(panne));
                Globals.serviceDao.UpdatePanneSynchronise(new List<PanneDB> { panne });
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds the camera's shot to the list; a cancelled shot (null) adds nothing. Also used by
        /// ContactSocialViewModel.
        /// </summary>
        internal static async Task AjouterPhoto(ObservableCollection<FichierDB> fichiers)
        {
            MediaFile photo = await Globals.PrendreUnePhoto();
            if (photo != null)
            {
                using (Stream stream = photo.GetStream())
                {
                    fichiers.Add(LireFichier(Path.GetFileName(photo.Path), stream));
                }
            }
        }

        /// <summary>
        /// Adds the picked files, one or several, from the gallery (images) or from any folder; a
        /// cancelled pick (null) adds nothing. Also used by ContactSocialViewModel.
        /// </summary>
        internal static async Task AjouterFichiers(ObservableCollection<FichierDB> fichiers, bool plusieurs, bool depuisGallerie)
        {
            IEnumerable<FileResult> resultats;
            if (plusieurs)
            {
                resultats = depuisGallerie ? await Globals.SelectionnerFichiersDepuisGallerie() : await Globals.SelectionnerFichiers();
            }
            else
            {
                FileResult resultat = depuisGallerie ? await Globals.SelectionnerFichierDepuisGallerie() : await Globals.SelectionnerFichier();
                resultats = resultat != null ? new List<FileResult> { resultat } : null;
            }

            if (resultats != null)
            {
                foreach (FileResult resultat in resultats)
                {
                    using (Stream stream = await resultat.OpenReadAsync())
                    {
                        fichiers.Add(LireFichier(resultat.FileName, stream));
                    }
                }
            }
        }

        /// <summary>
        /// A file is stored by its name and the Base64 of its bytes.
        /// </summary>
        private static FichierDB LireFichier(string nomFichier, Stream stream)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return new FichierDB { NomFichier = nomFichier, Base64Fichier = Convert.ToBase64String(memoryStream.ToArray()) };
            }
        }
    }
}
