using System;
using System.Collections.Generic;

namespace MELRIREL.ENTITE
{
    /// <summary>
    /// Device and owner details sent to the server; a link update fills only IdPortable and
    /// LiensLu.
    /// </summary>
    public class InfoPortable
    {
        /// <summary>
        /// Nom du propriétaire
        /// </summary>
        public String NomProprio { get; set; }

        /// <summary>
        /// Prenom du propriétaire
        /// </summary>
        public String PrenomProprio { get; set; }

        /// <summary>
        /// Téléphone du propriétaire
        /// </summary>
        public String TelProprio { get; set; }

        /// <summary>
        /// IdPortable
        /// </summary>
        public string IdPortable { get; set; }

        /// <summary>
        /// Mot de passe
        /// </summary>
        public string MotPassePortable { get; set; }

        /// <summary>
        /// Email du portable
        /// </summary>
        public String Email { get; set; }

        /// <summary>
        /// Type du salarié
        /// </summary>
        public String Ctyp { get; set; }

        /// <summary>
        /// Fonction du salarié
        /// </summary>
        public string Fonction { get; set; }


        /// <summary>
        /// flag qui indique si c'est un forfait jour
        /// </summary>
        public bool EstForfaitJour { get; set; }

        /// <summary>
        /// Flag qui indique que l'utilisateur est autorisé à ce connecter
        /// </summary>
        public Boolean EstAutorise { get; set; }

        /// <summary>
        /// Date d'entrée dans l'entreprise
        /// </summary>
        public DateTime DateEmbauche { get; set; }
        /// <summary>
        /// Links this device has read; only their id is set when reporting.
        /// </summary>
        public List<Lien> LiensLu { get; set; }
        public int TempsPauseDejeuner { get; set; }
    }
}
