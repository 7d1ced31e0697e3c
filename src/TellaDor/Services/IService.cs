namespace TellaDor.Services
{
    public delegate void ServiceReady(IService service);

    /// <summary>A scene service that tells when it is ready.</summary>
    public interface IService
    {
        event ServiceReady OnServiceReady;
    }
}
