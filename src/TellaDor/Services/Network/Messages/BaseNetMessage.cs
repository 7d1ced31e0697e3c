/*
 * Common base for this project's messages, built on UNet's MessageBase.
 */
using UnityEngine.Networking;

namespace TellaDor.Services.Network.Messages
{
    public abstract class BaseNetMessage : MessageBase
    {
    }
}
