/*
 * Sends the animator state of the track chosen by left, with its layer, state hash, normalized
 * time and speed, from a client to the server's CmdBroadcastSetTracksAnimator, or runs it directly
 * on a host.
 */
using UnityEngine.Networking;

// UNet's woven call for the command that MachineryTrackAnimationSync sends.
public partial class MachineryTrackAnimationSync
{
    public void CallCmdBroadcastSetTracksAnimator(bool left, int layer, int stateNameHash, float normalizedTime, float speed)
    {
        if (!NetworkClient.active)
        {
            UnityEngine.Debug.LogError("Command function CmdBroadcastSetTracksAnimator called on server.");
        }
        else if (base.isServer)
        {
            CmdBroadcastSetTracksAnimator(left, layer, stateNameHash, normalizedTime, speed);
        }
        else
        {
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)5);
            networkWriter.WritePackedUInt32((uint)kCmdCmdBroadcastSetTracksAnimator);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            // Wire order is a bool, two packed uints, then two floats, and the receiver has to
            // read them the same way. A negative layer or hash survives the uint cast and back.
            networkWriter.Write(left);
            networkWriter.WritePackedUInt32((uint)layer);
            networkWriter.WritePackedUInt32((uint)stateNameHash);
            networkWriter.Write(normalizedTime);
            networkWriter.Write(speed);
            SendCommandInternal(networkWriter, 5, "CmdBroadcastSetTracksAnimator");
        }
    }
}
