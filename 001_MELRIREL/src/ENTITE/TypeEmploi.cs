/*
 * Job type: id, label and four display booleans for morning and evening loading, vehicle and city
 * selection.
 */
namespace MELRIREL.ENTITE
{
    public class TypeEmploi
    {
        public int Id { get; set; }

        public string Libelle { get; set; }

        public bool AfficherChargemenDechargementMatin { get; set; }

        public bool AfficherChargemenDechargementSoir { get; set; }

        public bool AfficherSelectionVehicule { get; set; }

        public bool AfficherSelectionVille { get; set; }
    }
}
