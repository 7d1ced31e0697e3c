/*
 * Common service contract: a name, a readiness flag, and events for readiness and failure;
 * ServiceReady passes the ready service itself.
 */
namespace TellaDor.Services
{
    public delegate void ServiceReady(IService service);

    public interface IService
    {
        string ServiceName { get; }
        bool IsServiceReady { get; }
        event ServiceReady OnServiceReady;
        event ServiceInitializationFailed OnServiceFailed;
    }
}
