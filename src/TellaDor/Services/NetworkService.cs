/*
 * Offers two events that hand subscribers a Unity networking NetworkConnection; the class holds no
 * other state or logic.
 */
using System;
using UnityEngine.Networking;

namespace TellaDor.Services
{
    public class NetworkService : INetworkService
    {
        public event Action<NetworkConnection> OnServerDetectsFullLoadedClient;
        public event Action<NetworkConnection> OnClientDisconnected;
    }
}
