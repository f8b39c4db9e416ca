/*
 * SQLite row pairing an idext value with an idpanne value under an auto-incremented id.
 */
using SQLite;
using static Xamarin.Essentials.Permissions;

namespace MELRIREL.TABLES
{
	public class ConfigurationTypePanneDossierCommentaireDB
	{
		[PrimaryKey, AutoIncrement]
		public int id { get; set; }
		public int idext { get; set; }
		public int idpanne { get; set; }
	}
}
