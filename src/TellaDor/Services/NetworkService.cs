using System;
using UnityEngine.Networking;

namespace TellaDor.Services
{
    public class NetworkService : INetworkService
    {
        public event Action<NetworkConnection> OnServerDetectsFullLoadedClient;
        public event Action<NetworkConnection> OnClientDisconnected;

        /// <summary>The server learns that a client has loaded the scene.</summary>
        public void ClientFullyLoaded(NetworkConnection connection)
        {
            OnServerDetectsFullLoadedClient?.Invoke(connection);
        }

        /// <summary>The server learns that a client has left.</summary>
        public void ClientDisconnected(NetworkConnection connection)
        {
            OnClientDisconnected?.Invoke(connection);
        }
    }
}
