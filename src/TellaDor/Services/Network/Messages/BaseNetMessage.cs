using UnityEngine.Networking;

namespace TellaDor.Services.Network.Messages
{
    /// <summary>A message between the seats, which writes and reads its own content.</summary>
    public abstract class BaseNetMessage : MessageBase
    {
    }
}
