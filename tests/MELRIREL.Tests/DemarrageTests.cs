/*
 * Checks the first launch. The answer to the installation alert picks both the stored mode and the
 * first page shown: Oui gives mode 1 and MainPage, Non gives mode 0 and ConnexionPage.
 */
using System.Linq;
using System.Threading.Tasks;
using MELRIREL.TABLES;
using MELRIREL.VIEWS;
using Xunit;

namespace MELRIREL.Tests
{
    public class DemarrageTests
    {
        [Theory]
        [InlineData("Oui", 1, typeof(MainPage))]
        [InlineData("Non", 0, typeof(ConnexionPage))]
        public async Task PremierLancement_LaReponseChoisitLeModeEtLaPremierePage(string reponse, int mode, System.Type page)
        {
            // Starts with no account, and with the answer ready for the installation question that
            // the app asks first.
            await using Appli appli = await Appli.Demarrer(null, reponse);

            Assert.Equal("MELRIREL", (await appli.Alerte("Installation en mode TELEPHONE portable?")).Titre);
            Assert.IsType(page, appli.PageAffichee);
            // Exactly one ModeDB row must exist after the first launch, so Single also fails on a
            // duplicate.
            Assert.Equal(mode, appli.Base.Table<ModeDB>().Single().Mode);
        }
    }
}
