/*
 * Takes an email address and passes it to Globals.serviceSynchro.DemandeEnvoiMotDePasse as a
 * request to send a password.
 */
using System;

using MELRIREL.UTILS;
using MELRIREL.SERVICES;
using MELRIREL.ENTITE;

namespace MELRIREL.VIEWSMODELS
{
    public class DemandeEnvoiMotDePasseViewModel
    {
        public string Email { get; set; }
      

        public void EnvoiDemande()
        {
            try
            {
                // A null or empty Email raises an exception with a French prompt before any
                // service call, while whitespace-only text passes this check.
                if (string.IsNullOrEmpty(Email))
                    throw new Exception("Saisir une adresse email");

                Globals.serviceSynchro.DemandeEnvoiMotDePasse(Email);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
