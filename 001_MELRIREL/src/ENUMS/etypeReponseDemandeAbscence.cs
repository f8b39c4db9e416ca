/*
 * Lists how an absence answer was sent, with values 1 to 3.
 */
namespace MELRIREL.ENUMS
{
    public enum etypeReponseDemandeAbscence
    {
        Sms = 1,
        Mail = 2,
        Papier = 3,
    }
}
