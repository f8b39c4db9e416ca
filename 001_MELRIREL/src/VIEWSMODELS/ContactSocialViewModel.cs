/*
 * Backs the HR message page. The constructor starts either a fresh message (Id 0, current time, no
 * files) or a stored one, whose date and files are read back from the DAO. Attachments are added
 * through DetailViewModel's shared helpers or removed here, and every change to FichierList
 * refreshes the count and the total size. Sauvegarder stores the message with its files and takes
 * back the DAO's object; Synchroniser sends whatever ContactSocial then holds, so saving comes
 * first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MELRIREL.ENTITE;
using MELRIREL.ENUMS;
using MELRIREL.UTILS;

namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// View model of a message to HR (ContactSocialPage): a new one from MainPage, or a stored
    /// unsent one from ContactsPage, with its attachments.
    /// </summary>
    public class ContactSocialViewModel : BaseViewModel
    {
        private ContactSocialDB _ContactSocial;

        public ContactSocialDB ContactSocial
        {
            get { return _ContactSocial; }
            set
            {
                _ContactSocial = value;
                OnPropertyChanged();
            }
        }

        public DateTime DateMessage { get; private set; }
        public ObservableCollection<FichierDB> FichierList { get; private set; }

        /// <summary>
        /// Computed from Globals.ModeConnexion on each read and never announced, so a binding sees
        /// the mode as it is when it reads.
        /// </summary>
        public bool EstVisibleSelonModeConnexion
        {
            get
            {
                return Globals.ModeConnexion == eModeConnexion.Perso;
            }
        }

        /// <summary>
        /// Bound as IsEnabled of the add buttons, so true means files may still be added; no limit
        /// is set.
        /// </summary>
        public bool EstLimiteAtteinte
        {
            get { return true; }
        }

        public int NbPieceJointe
        {
            get { return FichierList.Count; }
        }

        /// <summary>
        /// Total size in MB of the attachments as sent, from the length of their Base64 text.
        /// </summary>
        public double TailleTotalFichier
        {
            // Example: two attachments of 524288 and 1048576 Base64 characters give 1572864 /
            // 1048576 = 1.5; an empty list gives 0.
            get { return FichierList.Sum(e => (double)e.Base64Fichier.Length) / (1024 * 1024); }
        }

        public ContactSocialViewModel(ContactSocialDB contact)
        {
            ContactSocial = contact;
            // Id 0 marks a message never stored; a stored one keeps its saved date, not the
            // current time.
            if (contact.Id == 0)
            {
                DateMessage = DateTime.Now;
                FichierList = new ObservableCollection<FichierDB>();
            }
            else
            {
                DateMessage = contact.DateMessage;
                // The handler below is attached after this branch because both branches assign a
                // new collection, and a handler on an earlier one would never fire.
                FichierList = Globals.ConvertListFichierDBToObservableCollectionFichierDB(Globals.serviceDao.GetFichierContactDB(contact));
            }
            // The count and the size follow every addition and removal.
            FichierList.CollectionChanged += (sender, e) =>
            {
                OnPropertyChanged(nameof(NbPieceJointe));
                OnPropertyChanged(nameof(TailleTotalFichier));
            };
        }

        public async Task PrendrePhoto()
        {
            try
            {
                // The helper appends to FichierList, so the CollectionChanged handler updates
                // NbPieceJointe and TailleTotalFichier; a cancelled shot changes nothing.
                await DetailViewModel.AjouterPhoto(FichierList);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public async Task SelectionnerFichier(bool plusieurs)
        {
            try
            {
                await DetailViewModel.AjouterFichiers(FichierList, plusieurs, false);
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
                await DetailViewModel.AjouterFichiers(FichierList, plusieurs, true);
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
                // Removing a file that is not in the list does nothing and raises no change.
                FichierList.Remove(fichier);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Sauvegarder()
        {
            try
            {
                // A message of only spaces counts as empty and stops the save before anything is
                // stored.
                if (string.IsNullOrWhiteSpace(ContactSocial.Message))
                    throw new Exception("Veuillez saisir votre message");

                // The returned object replaces ContactSocial and raises PropertyChanged, so a
                // later Synchroniser sends this stored one.
                ContactSocial = Globals.serviceDao.SaveContactSocial(ContactSocial, Globals.ConvertObservableCollectionFichierDBToListFichierDB(FichierList));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void Synchroniser()
        {
            try
            {
                Globals.serviceSynchro.SynchroniserContactDb(ContactSocial);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
