/*
 * A BaseNetMessage subtype that declares nothing of its own.
 */
namespace TellaDor.Services.Network.Messages
{
    public class EmptyNetMessage : BaseNetMessage
    {
    }
}
