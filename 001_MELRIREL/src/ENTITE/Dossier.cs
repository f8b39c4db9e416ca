/*
 * Five strings, a double and two flags, delivered as a list in ConfigurationApp; Journee and Panne
 * also carry a Dcod.
 */
namespace MELRIREL.ENTITE
{
    public class Dossier
    {
        public string Dcod { get; set; }
        public string Dtyp { get; set; }
        public string Dlib { get; set; }
        public double Dn1 { get; set; }
        public string Dt1 { get; set; }
        public string Dt9 { get; set; }
        public bool Db2 { get; set; }
        public bool Db3 { get; set; }
    }
}
