using System;
using UnityEngine.Networking;

namespace TellaDor.Services
{
    /// <summary>The session's network: it tells when a client has loaded the scene.</summary>
    public interface INetworkService
    {
        event Action<NetworkConnection> OnServerDetectsFullLoadedClient;
        event Action<NetworkConnection> OnClientDisconnected;
    }
}
