/*
 * Id and Url pair; MettreAJoursLiens sends instances with only id set.
 */
namespace MELRIREL.ENTITE
{
    public class Lien
    {
        public int id { get; set; }

        public string Url { get; set; }

    }
}
