using System;
using TellaDor.Services.Network.Messages;
using UnityEngine.Networking;

namespace TellaDor.Services
{
    /// <summary>Typed messages between the seats: the server's handlers, the clients' handlers, and sending either way.</summary>
    public interface INetworkMessageService
    {
        void RegisterServerMessageHandler(NetMessageType type, Action<NetworkMessage> handler);
        void UnRegisterServerMessageHandler(NetMessageType type);
        /// <summary>The server passes each message of this type on to every client but its sender.</summary>
        void RegisterServerBroadcastOthers<T>(NetMessageType type) where T : BaseNetMessage, new();
        NetworkMessageID RegisterClientMessageHandler<T>(NetMessageType type, Action<BaseNetMessage> handler) where T : BaseNetMessage, new();
        void UnRegisterClientMessageHandler(NetworkMessageID id);
        void ClientSendMessageToServer(NetMessageType type, BaseNetMessage message);
        void ServerSendMessageToClient(NetworkConnection connection, NetMessageType type, BaseNetMessage message);
    }
}
