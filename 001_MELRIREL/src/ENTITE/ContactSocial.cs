/*
 * A dated message with its attached files, grouped per device in UtilisateurContactSocial.
 */
using System;
using System.Collections.Generic;

namespace MELRIREL.ENTITE
{
   public class ContactSocial
    {
        public DateTime DateMessage { get; set; }
        public string Message { get; set; }
        public List<Fichier> fichiers { get; set; }

    }
}
