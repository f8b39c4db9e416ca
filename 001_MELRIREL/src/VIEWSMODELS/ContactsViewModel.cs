/*
 * Loads the stored social contacts once, at construction, from Globals.serviceDao into an
 * observable collection a view can bind to. It also passes two kinds of request to the shared
 * Globals services: syncing all contacts or one contact goes to serviceSynchro, and deleting a
 * contact goes to serviceDao.
 */
using System.Collections.Generic;
using MELRIREL.ENTITE;
using MELRIREL.UTILS;

using System;
using System.Collections.ObjectModel;

namespace MELRIREL.VIEWSMODELS
{
    public class ContactsViewModel
    {
        /// <summary>
        /// The private setter keeps one collection instance for the object's lifetime, and items
        /// are added to it in place, so anything bound to contactSocials is notified of each added
        /// contact.
        /// </summary>
        public ObservableCollection<ContactSocialDB> contactSocials { get;  private set; }

        public ContactsViewModel()
        {
            // This must be created before ChargerElement runs, because loading adds into this
            // instance.
            contactSocials = new ObservableCollection<ContactSocialDB>();

            ChargerElement();
        }

        void ChargerElement()
        {
            // If GetListContactSocial or an Add throws, the exception is dropped, and
            // contactSocials keeps only the contacts added before the failure, possibly none.
            try
            {
                List<ContactSocialDB> listcss = Globals.serviceDao.GetListContactSocial();
                foreach (ContactSocialDB css in listcss)
                {
                    contactSocials.Add(css);
                }
            }
            catch (Exception)
            {
                
            }
        }
        public void Synchroniser()
        {
            try
            {
                Globals.serviceSynchro.SynchroniserAllContactDb();    
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void SynchroniserItem(ContactSocialDB contact)
        {
            try
            {
                Globals.serviceSynchro.SynchroniserContactDb(contact);
               
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        public void Supprimer(ContactSocialDB contact)
        {
            try
            {
                Globals.serviceDao.DeleteContactDB(contact);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
