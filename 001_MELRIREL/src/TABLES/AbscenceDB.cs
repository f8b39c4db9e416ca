/*
 * SQLite row for an absence request: DateDebut and DateFin each paired with a moment Id from 1 to
 * 4 (see Globals.GetListPeriodeAbscences), the day count for each kind of leave as a double, and
 * the reply channel stored as an int etypeReponseDemandeAbscence value.
 */
using System;
using SQLite;

namespace MELRIREL.TABLES
{
    public class AbscenceDB
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public DateTime DateDebut { get; set; }
        public int MomentDebut { get; set; }

        public DateTime DateFin { get; set; }

        public int MomentFin { get; set; }

        public double nbCongeAnnuel { get; set; }

        public double nbJRTT { get; set; }

        public double nbSansSolde { get; set; }

        public double nbCongeExceptionnel { get; set; }

        public int typeReponse { get; set; }
        public string TextSaisi { get; set; }
        public string CommentaireLibre { get; set; }
        public bool EstSynchronise { get; set; }
        public int Statut { get; set; }
        public string Motif { get; set; }
        public int Enum { get; set; }
    }
}
