/*
 * Carries one float and one int between seats. CallCmdSend sends them from a client to the
 * server's CmdSend, and CallRpcUpdate sends them from the server to every client's RpcUpdate. The
 * static constructor registers both handlers under their hashes, and a call made on the wrong end
 * is only logged.
 */
using UnityEngine.Networking;

// UNet's woven code for the commands and RPCs of LoadManagerSync: their hashes, the calls that send them and the handlers that receive them.
public partial class LoadManagerSync
{
    private static int kCmdCmdSend;
    private static int kRpcRpcUpdate;

    /// <summary>
    /// Reads the float first and the packed int second, the reverse of the bucket sync's order,
    /// matching what CallCmdSend writes.
    /// </summary>
    protected static void InvokeCmdCmdSend(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            UnityEngine.Debug.LogError("Command CmdSend called on client.");
        }
        else
        {
            ((LoadManagerSync)obj).CmdSend(reader.ReadSingle(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// On a host the command runs at once; on a pure client it is written and sent on channel 2.
    /// </summary>
    public void CallCmdSend(float currentPer, int currentShovelID)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("Command function CmdSend called on server.");
        }
        else if (base.isServer)
        {
            CmdSend(currentPer, currentShovelID);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdSend);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(currentPer);
            // The int goes as a packed uint, so a negative shovel id comes back unchanged after
            // the int cast.
            networkWriter.WritePackedUInt32((uint)currentShovelID);
            SendCommandInternal(networkWriter, 2, "CmdSend");
        }
    }

    protected static void InvokeRpcRpcUpdate(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("RPC RpcUpdate called on server.");
        }
        else
        {
            ((LoadManagerSync)obj).RpcUpdate(reader.ReadSingle(), (int)reader.ReadPackedUInt32());
        }
    }

    /// <summary>
    /// Server only; a client calling it just logs an error.
    /// </summary>
    public void CallRpcUpdate(float value, int currShovelID)
    {
        if (!NetworkServer.active)
        {
            UnityEngine.Debug.LogError("RPC Function RpcUpdate called on client.");
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcUpdate);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(value);
            networkWriter.WritePackedUInt32((uint)currShovelID);
            SendRPCInternal(networkWriter, 2, "RpcUpdate");
        }
    }

    /// <summary>
    /// Registers both hashes before the class is first used.
    /// </summary>
    static LoadManagerSync()
    {
        kCmdCmdSend = -1298572054;
        NetworkBehaviour.RegisterCommandDelegate(typeof(LoadManagerSync), kCmdCmdSend, InvokeCmdCmdSend);
        kRpcRpcUpdate = -1538039551;
        NetworkBehaviour.RegisterRpcDelegate(typeof(LoadManagerSync), kRpcRpcUpdate, InvokeRpcRpcUpdate);
        NetworkCRC.RegisterBehaviour("LoadManagerSync", 0);
    }
}
