/*
 * Contract for network messaging by message type. The server registers handlers, marks types for
 * broadcast, and sends to one connection. The client registers handlers and sends to the server.
 * Server handlers are removed by type, and client handlers by the NetworkMessageID returned at
 * registration.
 */
using System;
using TellaDor.Services.Network.Messages;
using UnityEngine.Networking;

namespace TellaDor.Services
{
    public interface INetworkMessageService
    {
        void RegisterServerMessageHandler(NetMessageType type, Action<NetworkMessage> handler);
        void UnRegisterServerMessageHandler(NetMessageType type);
        void RegisterServerBroadcastOthers<T>(NetMessageType type) where T : BaseNetMessage, new();
        NetworkMessageID RegisterClientMessageHandler<T>(NetMessageType type, Action<BaseNetMessage> handler) where T : BaseNetMessage, new();
        void UnRegisterClientMessageHandler(NetworkMessageID id);
        void ClientSendMessageToServer(NetMessageType type, BaseNetMessage message);
        void ServerSendMessageToClient(NetworkConnection connection, NetMessageType type, BaseNetMessage message);
    }
}
