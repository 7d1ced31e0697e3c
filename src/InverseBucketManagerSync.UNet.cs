/*
 * Sends and receives the four remote calls of InverseBucketManagerSync over UNet. The static
 * constructor pairs each hash field with its Invoke handler. A CallCmd method on a client writes a
 * header, the hash, the object's netId and the arguments, and the server's InvokeCmd handler reads
 * them back in the same order and runs the command. CallRpc methods go the other way, from the
 * server to the clients' InvokeRpc handlers. A call made on the wrong end is only logged and then
 * dropped.
 */
using UnityEngine.Networking;

// UNet's woven code for the commands and RPCs of InverseBucketManagerSync: their hashes, the calls that send them and the handlers that receive them.
public partial class InverseBucketManagerSync
{
    /// <summary>
    /// Hashes that name each call on the wire: the sender writes one, and the receiver finds its
    /// handler by the same value, so each must match what the static constructor registers.
    /// </summary>
    private static int kCmdCmdGet;
    private static int kCmdCmdSend;
    private static int kRpcRpcGet;
    private static int kRpcRpcUpdate;

    protected static void InvokeCmdCmdGet(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            UnityEngine.Debug.LogError("Command CmdGet called on client.");
        }
        else
        {
            ((InverseBucketManagerSync)obj).CmdGet();
        }
    }

    /// <summary>
    /// On a host, where this object is also the server, the command runs at once without a message;
    /// on a pure client it is sent; with no active client it is only logged.
    /// </summary>
    public void CallCmdGet()
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("Command function CmdGet called on server.");
        }
        else if (base.isServer)
        {
            CmdGet();
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            // The zero short reserves the header's length field, and 5 is UNet's command message
            // type.
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdGet);
            // The netId lets the receiving side find this object's copy.
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendCommandInternal(networkWriter, 2, "CmdGet");
        }
    }

    /// <summary>
    /// Reads the cell id as a packed uint, then the fill as a float, the order CallCmdSend writes
    /// them. A cellId of -1 goes out as 4294967295, and the int cast turns it back into -1.
    /// </summary>
    protected static void InvokeCmdCmdSend(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            UnityEngine.Debug.LogError("Command CmdSend called on client.");
        }
        else
        {
            ((InverseBucketManagerSync)obj).CmdSend((int)reader.ReadPackedUInt32(), reader.ReadSingle());
        }
    }

    public void CallCmdSend(int cellId, float cellFill)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("Command function CmdSend called on server.");
        }
        else if (base.isServer)
        {
            CmdSend(cellId, cellFill);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdSend);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32((uint)cellId);
            networkWriter.Write(cellFill);
            SendCommandInternal(networkWriter, 2, "CmdSend");
        }
    }

    protected static void InvokeRpcRpcGet(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("RPC RpcGet called on server.");
        }
        else
        {
            ((InverseBucketManagerSync)obj).RpcGet();
        }
    }

    public void CallRpcGet()
    {
        if (!NetworkServer.active)
        {
            UnityEngine.Debug.LogError("RPC Function RpcGet called on client.");
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            // 2 is UNet's RPC message type, which routes this message to the InvokeRpc handlers on
            // clients.
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcGet);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            SendRPCInternal(networkWriter, 2, "RpcGet");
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
            ((InverseBucketManagerSync)obj).RpcUpdate((int)reader.ReadPackedUInt32(), reader.ReadSingle());
        }
    }

    public void CallRpcUpdate(int cellId, float cellFill)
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
            networkWriter.WritePackedUInt32((uint)cellId);
            networkWriter.Write(cellFill);
            SendRPCInternal(networkWriter, 2, "RpcUpdate");
        }
    }

    /// <summary>
    /// Runs once, before the class is first used, setting each hash and registering it with its
    /// handler.
    /// </summary>
    static InverseBucketManagerSync()
    {
        kCmdCmdGet = -995513656;
        NetworkBehaviour.RegisterCommandDelegate(typeof(InverseBucketManagerSync), kCmdCmdGet, InvokeCmdCmdGet);
        kCmdCmdSend = -795794858;
        NetworkBehaviour.RegisterCommandDelegate(typeof(InverseBucketManagerSync), kCmdCmdSend, InvokeCmdCmdSend);
        kRpcRpcGet = -2086277326;
        NetworkBehaviour.RegisterRpcDelegate(typeof(InverseBucketManagerSync), kRpcRpcGet, InvokeRpcRpcGet);
        kRpcRpcUpdate = 594508653;
        NetworkBehaviour.RegisterRpcDelegate(typeof(InverseBucketManagerSync), kRpcRpcUpdate, InvokeRpcRpcUpdate);
        // Registers the class name with UNet's CRC check of behaviours.
        NetworkCRC.RegisterBehaviour("InverseBucketManagerSync", 0);
    }
}
