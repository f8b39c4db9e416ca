/*
 * SQLite table row for a Base64-encoded file, keyed by an auto-incremented Id and also holding
 * IdParent and Source ints.
 */
using SQLite;

namespace MELRIREL.ENTITE
{
    public class FichierDB
    {
            [PrimaryKey, AutoIncrement]
            public int Id { get; set; }

            public int IdParent { get; set; }

            public string NomFichier { get; set; }

            public string Base64Fichier { get; set; }

            public int Source { get; set; }
        
    }
}
