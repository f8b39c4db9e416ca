/*
 * Defines the SQLite row for a dossier, keyed by an auto-incremented Id, and a comparer that
 * treats two rows as equal when their Dcod strings match. That comparer lets LINQ or hash
 * collections drop duplicate codes.
 */
using System.Collections.Generic;

namespace MELRIREL.TABLES
{
    public class DossierDB
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement] public int Id { get; set; }

        public string Dcod { get; set; }
        public string Dtyp { get; set; }
        public string Dlib { get; set; }
        public double Dn1 { get; set; }
        public string Dt1 { get; set; }
        public string Dt9 { get; set; }

        public bool  Db2 { get; set; }
        public bool  Db3 { get; set; }

        public string LibelleFormate { get; set; }
    }
    class ItemDossierComparer : IEqualityComparer<DossierDB>
    {
        public bool Equals(DossierDB x, DossierDB y)
        {
            return x.Dcod == y.Dcod;
        }

        public int GetHashCode(DossierDB obj)
        {
            // The hash uses only Dcod, matching Equals, so rows with the same code but different
            // Ids land in the same bucket.
            return obj.Dcod.GetHashCode();
        }
    }


}
