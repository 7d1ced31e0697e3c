/*
 * Carries particle state between seats over UNet on channel 5. The static constructor registers
 * each of the four hashes with its Invoke handler. CallCmd methods go from a client to the server,
 * or run directly on a host. CallRpc methods go from the server to clients, and both broadcast
 * calls carry the same nine-field layout. Any call made on the wrong end is only logged and
 * dropped.
 */
using UnityEngine.Networking;

// UNet's woven code for the commands and RPCs of InverseParticlesSync: their hashes, the calls that send them and the handlers that receive them.
public partial class InverseParticlesSync
{
    /// <summary>
    /// Each hash is written by the sender and looked up by the receiver, so it must stay the value
    /// registered below.
    /// </summary>
    private static int kCmdCmdGetParticles;
    private static int kCmdCmdBroadcastParticle;
    private static int kRpcRpcGetParticles;
    private static int kRpcRpcSetParticle;

    protected static void InvokeCmdCmdGetParticles(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            UnityEngine.Debug.LogError("Command CmdGetParticles called on client.");
        }
        else
        {
            ((InverseParticlesSync)obj).CmdGetParticles();
        }
    }

    /// <summary>
    /// On a host the command runs locally without a message; with no active client it is only
    /// logged.
    /// </summary>
    public void CallCmdGetParticles()
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("Command function CmdGetParticles called on server.");
        }
        else if (base.isServer)
        {
            CmdGetParticles();
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            // The zero short reserves the length field, and 5 marks a command.
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdGetParticles);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(networkWriter, 5, "CmdGetParticles");
        }
    }

    /// <summary>
    /// The nine reads sit in one argument list, which C# evaluates left to right. They therefore
    /// consume the fields in the order CallCmdBroadcastParticle writes them: packed uint, bool, two
    /// floats, bool, packed uint, three floats.
    /// </summary>
    protected static void InvokeCmdCmdBroadcastParticle(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            UnityEngine.Debug.LogError("Command CmdBroadcastParticle called on client.");
        }
        else
        {
            ((InverseParticlesSync)obj).CmdBroadcastParticle((int)reader.ReadPackedUInt32(), reader.ReadBoolean(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }
    }

    /// <summary>
    /// startColor travels as a single float and both ints go packed. Changing a parameter's type or
    /// position means changing these writes and the reads in InvokeCmdCmdBroadcastParticle
    /// together.
    /// </summary>
    public void CallCmdBroadcastParticle(int particleIndex, bool emissionEnabled, float startLifeTime, float startColor, bool isPlaying, int mode, float speedMin, float speedMax, float startSize)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("Command function CmdBroadcastParticle called on server.");
        }
        else if (base.isServer)
        {
            CmdBroadcastParticle(particleIndex, emissionEnabled, startLifeTime, startColor, isPlaying, mode, speedMin, speedMax, startSize);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdBroadcastParticle);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)particleIndex);
            networkWriter.Write(emissionEnabled);
            networkWriter.Write(startLifeTime);
            networkWriter.Write(startColor);
            networkWriter.Write(isPlaying);
            networkWriter.WritePackedUInt32((uint)mode);
            networkWriter.Write(speedMin);
            networkWriter.Write(speedMax);
            networkWriter.Write(startSize);
            SendCommandInternal(networkWriter, 5, "CmdBroadcastParticle");
        }
    }

    protected static void InvokeRpcRpcGetParticles(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("RPC RpcGetParticles called on server.");
        }
        else
        {
            ((InverseParticlesSync)obj).RpcGetParticles();
        }
    }

    public void CallRpcGetParticles()
    {
        if (!NetworkServer.active)
        {
            UnityEngine.Debug.LogError("RPC Function RpcGetParticles called on client.");
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            // 2 marks an RPC, sent from the server to clients.
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcGetParticles);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(networkWriter, 5, "RpcGetParticles");
        }
    }

    /// <summary>
    /// Reads the same nine-field layout as the command, so RpcSetParticle receives exactly what
    /// CallRpcSetParticle wrote.
    /// </summary>
    protected static void InvokeRpcRpcSetParticle(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("RPC RpcSetParticle called on server.");
        }
        else
        {
            ((InverseParticlesSync)obj).RpcSetParticle((int)reader.ReadPackedUInt32(), reader.ReadBoolean(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadBoolean(), (int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }
    }

    /// <summary>
    /// Only the server sends this; on a client the call only logs.
    /// </summary>
    public void CallRpcSetParticle(int particleIndex, bool emissionEnabled, float startLifeTime, float startColor, bool isPlaying, int mode, float speedMin, float speedMax, float startSize)
    {
        if (!NetworkServer.active)
        {
            UnityEngine.Debug.LogError("RPC Function RpcSetParticle called on client.");
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcSetParticle);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)particleIndex);
            networkWriter.Write(emissionEnabled);
            networkWriter.Write(startLifeTime);
            networkWriter.Write(startColor);
            networkWriter.Write(isPlaying);
            networkWriter.WritePackedUInt32((uint)mode);
            networkWriter.Write(speedMin);
            networkWriter.Write(speedMax);
            networkWriter.Write(startSize);
            SendRPCInternal(networkWriter, 5, "RpcSetParticle");
        }
    }

    /// <summary>
    /// Runs once before the class is first used, assigning each hash and registering its handler.
    /// </summary>
    static InverseParticlesSync()
    {
        kCmdCmdGetParticles = 1517208335;
        NetworkBehaviour.RegisterCommandDelegate(typeof(InverseParticlesSync), kCmdCmdGetParticles, InvokeCmdCmdGetParticles);
        kCmdCmdBroadcastParticle = 2007640655;
        NetworkBehaviour.RegisterCommandDelegate(typeof(InverseParticlesSync), kCmdCmdBroadcastParticle, InvokeCmdCmdBroadcastParticle);
        kRpcRpcGetParticles = 1600640485;
        NetworkBehaviour.RegisterRpcDelegate(typeof(InverseParticlesSync), kRpcRpcGetParticles, InvokeRpcRpcGetParticles);
        kRpcRpcSetParticle = 1764169050;
        NetworkBehaviour.RegisterRpcDelegate(typeof(InverseParticlesSync), kRpcRpcSetParticle, InvokeRpcRpcSetParticle);
        // Registers the class name with UNet's CRC check of behaviours.
        NetworkCRC.RegisterBehaviour("InverseParticlesSync", 0);
    }
}
