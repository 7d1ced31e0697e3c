namespace TellaDor.Services
{
    public delegate void ServiceReady(IService service);

    /// <summary>A scene service that tells when it is ready, or that it failed (with an error code, a level and a message).</summary>
    public interface IService
    {
        string ServiceName { get; }
        bool IsServiceReady { get; }
        event ServiceReady OnServiceReady;
        event ServiceInitializationFailed OnServiceFailed;
    }
}
