/*
 * Finds a folder from a reference the user typed, adding the ST prefix when it is missing. The
 * visibility property tells the view whether the current connection mode is Perso.
 */
using System;
using MELRIREL.ENUMS;
using MELRIREL.TABLES;
using MELRIREL.UTILS;

namespace MELRIREL.VIEWSMODELS
{
    public class RechercheMaterielViewModel
    {
        public bool _Enabled;
        public bool EstVisibleSelonModeConnexion
        {
            get
            {
                return Globals.ModeConnexion == eModeConnexion.Perso;
            }
        }

        public DossierDB RechercheDossier(string text)
        {
            string reference = string.Empty;
            try
            {
                // At least three characters are needed after trimming, so "ST" alone is rejected;
                // the second check already implies the first.
                if (text.Trim().Length > 0 && text.Trim().Length > 2)
                {
                    reference = text.Trim();
                    // The prefix check uses the trimmed text, so " ST12" becomes "ST12" while "st12"
                    // is kept as typed.
                    if (reference.Substring(0, 2).ToUpper() != "ST")
                        reference = "ST" + text.Trim();

                    // For example, "12" is sent as "ST12".
                    return Globals.serviceDao.GetDossier(reference);
                }
                else
                    throw new Exception("Saisir une référence valide");

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
