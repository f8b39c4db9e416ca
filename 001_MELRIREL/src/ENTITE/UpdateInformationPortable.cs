/*
 * Pairs the previous and new InfoPortable values in one object.
 */
namespace MELRIREL.ENTITE
{
    public class UpdateInformationPortable
    {
        public InfoPortable Ancien { get; set; }
        public InfoPortable Nouveau { get; set; } 

    }
}
