using System;
using System.Collections.ObjectModel;
using System.Linq;
using MELRIREL.TABLES;
using MELRIREL.UTILS;

namespace MELRIREL.VIEWSMODELS
{
    /// <summary>
    /// Town search for the popups: the list is changed in place, so the bound ListView follows it.
    /// </summary>
    public class VillesSearchViewModel : BaseViewModel
    {
        public ObservableCollection<VilleDB> Villes { get; private set; }

        public VillesSearchViewModel()
        {
            Villes = new ObservableCollection<VilleDB>();
        }

        /// <summary>
        /// Towns whose name, name with postcode or postcode contains the text, whatever the case,
        /// sorted by name. An empty text gives an empty list.
        /// </summary>
        public void RechercherVille(string texte)
        {
            try
            {
                Villes.Clear();
                if (!string.IsNullOrEmpty(texte))
                {
                    foreach (VilleDB ville in Globals.serviceDao.GetVilles()
                        .Where(e => Contient(e.Libelle, texte) || Contient(e.LibelleCP, texte) || Contient(e.CP, texte))
                        .OrderBy(e => e.Libelle))
                    {
                        Villes.Add(ville);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private static bool Contient(string valeur, string texte)
        {
            return valeur != null && valeur.IndexOf(texte, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
