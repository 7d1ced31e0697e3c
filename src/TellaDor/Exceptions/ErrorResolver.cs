/*
 * Turns a numeric return code into a message. Codes 0 and 1 have fixed texts, and any other code,
 * negatives included, is reported with its number: 7 gives "(code 7)".
 */
namespace TellaDor.Exceptions
{
    public class ErrorResolver
    {
        public string Resolve(int returnCode)
        {
            switch (returnCode)
            {
                case 0:
                    return "OK";
                case 1:
                    return "The operation ended with warnings";
                default:
                    return "The installation is not valid (code " + returnCode + ")";
            }
        }
    }
}
