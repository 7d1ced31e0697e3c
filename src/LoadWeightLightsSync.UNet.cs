/*
 * Sends a load-weight light choice from a client to the server's CmdBroadcastSetLoadweightLight,
 * or runs it at once on a host.
 */
using UnityEngine.Networking;

// UNet's woven call for the command that LoadWeightLightsSync sends.
public partial class LoadWeightLightsSync
{
    /// <summary>
    /// With no active client the call only logs an error.
    /// </summary>
    public void CallCmdBroadcastSetLoadweightLight(LoadweightSystemHandler.Lights light)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("Command function CmdBroadcastSetLoadweightLight called on server.");
        }
        else if (base.isServer)
        {
            CmdBroadcastSetLoadweightLight(light);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdBroadcastSetLoadweightLight);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // The enum is written as its plain four-byte int value, not packed.
            networkWriter.Write((int)light);
            SendCommandInternal(networkWriter, 5, "CmdBroadcastSetLoadweightLight");
        }
    }
}
