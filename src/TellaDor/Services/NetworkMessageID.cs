/*
 * Token returned when a client handler is registered; only this assembly can create one or read
 * its message type.
 */
namespace TellaDor.Services
{
    public class NetworkMessageID
    {
        internal NetworkMessageID(NetMessageType type)
        {
            Type = type;
        }

        internal NetMessageType Type { get; }
    }
}
