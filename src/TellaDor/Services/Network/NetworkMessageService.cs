/*
 * Registers and sends seat messages over UNet. Server registrations take effect only when the
 * injected simulator modes report simulation mode, which is read anew on each call, so
 * _simulatorModes must be injected first. On the client side, each message type gets one UNet
 * handler. That handler reads the message once and passes it to every handler registered for the
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaDor.Services.Network.Messages;
using TellaDor.SimulatorModes;
using UnityEngine.Networking;
using Zenject;

namespace TellaDor.Services.Network
{
    /// <summary>The seat's network messages over UNet; the simulation seat hosts the session.</summary>
    public class NetworkMessageService : INetworkMessageService
    {
        [Inject] private ISimulatorModes _simulatorModes;

        private readonly NetworkClient _client = new NetworkClient();
        private readonly Dictionary<NetMessageType, List<KeyValuePair<NetworkMessageID, Action<BaseNetMessage>>>> _clientHandlers =
            new Dictionary<NetMessageType, List<KeyValuePair<NetworkMessageID, Action<BaseNetMessage>>>>();

        private bool IsServer
        {
            get { return _simulatorModes.IsSimulationMode(); }
        }

        public void RegisterServerMessageHandler(NetMessageType type, Action<NetworkMessage> handler)
        {
            if (IsServer)
            {
                // Wraps the handler in a lambda for UNet; on a non-simulation seat nothing is
                // registered.
                NetworkServer.RegisterHandler((short)type, message => handler(message));
            }
        }

        public void UnRegisterServerMessageHandler(NetMessageType type)
        {
            if (IsServer)
            {
                NetworkServer.UnregisterHandler((short)type);
            }
        }

        public void RegisterServerBroadcastOthers<T>(NetMessageType type) where T : BaseNetMessage, new()
        {
            if (!IsServer)
            {
                return;
            }
            // Relays each incoming T unchanged to every connection except the sender. The
            // connections list can hold null slots, which are skipped.
            NetworkServer.RegisterHandler((short)type, message =>
            {
                T content = message.ReadMessage<T>();
                foreach (NetworkConnection connection in NetworkServer.connections.Where(connection => connection != null && connection != message.conn))
                {
                    connection.Send((short)type, content);
                }
            });
        }

        public NetworkMessageID RegisterClientMessageHandler<T>(NetMessageType type, Action<BaseNetMessage> handler) where T : BaseNetMessage, new()
        {
            // A fresh id for each registration lets UnRegisterClientMessageHandler remove just
            // this handler.
            var id = new NetworkMessageID(type);
            if (!_clientHandlers.ContainsKey(type))
            {
                _clientHandlers[type] = new List<KeyValuePair<NetworkMessageID, Action<BaseNetMessage>>>();
                // Only the first registration for a type installs the UNet handler, so its T
                // decides how every later message of that type is read.
                _client.RegisterHandler((short)type, message =>
                {
                    BaseNetMessage content = message.ReadMessage<T>();
                    // A copy of the list is iterated, so a handler may register or unregister
                    // during dispatch.
                    foreach (var registered in _clientHandlers[type].ToList())
                    {
                        registered.Value(content);
                    }
                });
            }
            _clientHandlers[type].Add(new KeyValuePair<NetworkMessageID, Action<BaseNetMessage>>(id, handler));
            return id;
        }

        public void UnRegisterClientMessageHandler(NetworkMessageID id)
        {
            if (id != null && _clientHandlers.TryGetValue(id.Type, out var handlers))
            {
                // The list stays even when emptied, and the UNet handler stays installed for
                // reuse.
                handlers.RemoveAll(registered => registered.Key == id);
            }
        }

        public void ClientSendMessageToServer(NetMessageType type, BaseNetMessage message)
        {
            _client.Send((short)type, message);
        }

        public void ServerSendMessageToClient(NetworkConnection connection, NetMessageType type, BaseNetMessage message)
        {
            connection.Send((short)type, message);
        }
    }
}
