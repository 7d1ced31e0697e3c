/*
 * Raises events carrying the connection when the server sees a client fully loaded and when a
 * client disconnects.
 */
using System;
using UnityEngine.Networking;

namespace TellaDor.Services
{
    public interface INetworkService
    {
        event Action<NetworkConnection> OnServerDetectsFullLoadedClient;
        event Action<NetworkConnection> OnClientDisconnected;
    }
}
