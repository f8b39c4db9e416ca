/*
 * Defines the SQLite row for one device registration: user identity and contact details, password,
 * registration and hiring dates, several status flags, a Ctyp code and a lunch-break duration.
 */
using System;

namespace MELRIREL.TABLES
{
    public class InscriptionPortableDB
    {
        public int id { get; set; }

        /// <summary>
        /// The primary key is the string IdPortable rather than the int id above, so there is at
        /// most one row per IdPortable, and id is just an ordinary column.
        /// </summary>
        [SQLite.PrimaryKey]        
        public string IdPortable { get; set; }
        public string NomUser { get; set; }
        public string PrenomUser { get; set; }
        public string TelephoneUser { get; set; }
        public string MotPassePortable { get; set; }
        public string Email { get; set; }
        public bool EstInscrit { get; set; }
        public DateTime DateInscription { get; set; }
        public string Ctyp { get; set; }
        public bool EstForfaitJour { get; set; }
        public bool EstAutorise { get; set; }
        public DateTime DateEmbauche { get; set; }
        public string Fonction { get; set; }
        public int TempsPauseDejeuner{ get; set; }
    }
}
