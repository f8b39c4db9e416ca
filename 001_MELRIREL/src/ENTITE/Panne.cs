/*
 * One reported fault with its Dcod, fault and entry dates, material detail, comment and attached
 * files.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MELRIREL.ENTITE
{
    public class Panne
    {
        public int id { get; set; }

        public string Dcod { get; set; }

        public DateTime DatePanne { get; set; }

        public string DetaitMateriel { get; set; }

        public string Commentraire { get; set; }

        /// <summary>
        /// Newtonsoft.Json leaves idPanneDb out of serialized JSON and does not fill it when
        /// deserializing.
        /// </summary>
        [JsonIgnore]
        public int idPanneDb { get; set; }
        public DateTime DateSaisie { get; set; }
        public List<Fichier> fichiers { get; set; }
    }
}
