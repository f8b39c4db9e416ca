/*
 * Quantity, unit id and comment; Journee keeps morning and evening lists of these.
 */
namespace MELRIREL.ENTITE
{
    public class InformationChargement
    {
        public double Quantite { get; set; }
        public int IdUnite { get; set; }
        public string Commentaire { get; set; }

    }
}
