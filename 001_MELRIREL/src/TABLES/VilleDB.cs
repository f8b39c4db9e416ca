/*
 * Defines the SQLite row for a city, keyed by a caller-supplied Id. It stores a label, a zone, a
 * postcode, a LibelleCP string and a location text.
 */
namespace MELRIREL.TABLES
{
    public class VilleDB
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public string Libelle { get; set; }
     
        public string Zone { get; set; }
        public string CP { get; set; }
        public string LibelleCP { get; set; }
        public string Localisation { get; set; }
    }
}
