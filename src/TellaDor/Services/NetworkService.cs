using System;
using UnityEngine.Networking;

namespace TellaDor.Services
{
    public class NetworkService : INetworkService
    {
        public event Action<NetworkConnection> OnServerDetectsFullLoadedClient;

        /// <summary>The server learns that a client has loaded the scene.</summary>
        public void ClientFullyLoaded(NetworkConnection connection)
        {
            OnServerDetectsFullLoadedClient?.Invoke(connection);
        }
    }
}
