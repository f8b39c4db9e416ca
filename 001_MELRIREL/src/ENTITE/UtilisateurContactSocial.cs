/*
 * Groups one device id with its list of ContactSocial messages.
 */
using System.Collections.Generic;

namespace MELRIREL.ENTITE
{
    public class UtilisateurContactSocial
    {
        public string IdPortable { get; set; }
        public List<ContactSocial> contactSocials { get; set; }
    }
}
