namespace TellaDor.Services.Registry
{
    /// <summary>The uses an object is registered for.</summary>
    public enum RegistryType
    {
        Replay
    }
}
