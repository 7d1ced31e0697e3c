/*
 * Immutable result of a call. The constructor sets a return code, an error message and a result
 * message once, and afterwards they are only read through the three getters.
 */
namespace TellaDor
{
    public class WSResult
    {
        private readonly int _returnCode;
        private readonly string _errorMessage;
        private readonly string _resultMessage;

        public WSResult(int returnCode, string errorMessage, string resultMessage)
        {
            _returnCode = returnCode;
            _errorMessage = errorMessage;
            _resultMessage = resultMessage;
        }

        public int GetReturnCode()
        {
            return _returnCode;
        }

        public string GetErrorMessage()
        {
            return _errorMessage;
        }

        public string GetResultMessage()
        {
            return _resultMessage;
        }
    }
}
