/*
 * Defines the SQLite row for a job type, keyed by a caller-supplied Id. It holds a label plus
 * flags for showing morning and evening load or unload, vehicle and city selection, and for
 * requiring a comment at the start of the afternoon.
 */
namespace MELRIREL.TABLES
{
    public class TypeEmploiDB
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }


        public string Libelle { get; set; }
        public bool AfficherChargemenDechargementMatin { get; set; }
        public bool AfficherChargemenDechargementSoir { get; set; }
        public bool AfficherSelectionVehicule { get; set; }

        public bool AfficherSelectionVille { get; set; }
        public bool CommentaireObligatoireDebutApresMidi { get; set; }
    }
}
