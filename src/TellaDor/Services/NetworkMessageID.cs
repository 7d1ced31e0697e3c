namespace TellaDor.Services
{
    /// <summary>A handler registered with the network message service, to unregister it by.</summary>
    public class NetworkMessageID
    {
        internal NetworkMessageID(NetMessageType type)
        {
            Type = type;
        }

        internal NetMessageType Type { get; }
    }
}
