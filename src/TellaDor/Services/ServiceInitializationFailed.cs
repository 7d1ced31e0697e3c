/*
 * Delegate for service start failures, passing the service, error code, level and message.
 */
namespace TellaDor.Services
{
    public delegate void ServiceInitializationFailed(IService service, int errorCode, int level, string message);
}
