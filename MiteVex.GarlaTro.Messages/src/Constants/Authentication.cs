/*
 * Defines a single string constant whose value equals its own name.
 */
namespace MiteVex.GarlaTro.Messages.Constants
{
    public class Authentication
    {
        public const string GarlaTroAdministrators = "GarlaTroAdministrators";
    }
}
