/*
 * Mirrors which of a load-weight indicator's green, yellow and red light objects is on, from the
 * peer with authority to everyone else. NetUpdate samples the lights into one Lights value and
 * sends it as a command. The server's CmdBroadcastSetLoadweightLight relays it to all clients
 * through CallRpcSetLoadweightLight. RpcSetLoadweightLight then applies it with SetLoadweightLight
 * on every client except the one holding authority. The descriptor cached in
 * AddBehaviourToGameObject holds the three light objects used by both the reading and the writing
 * path.
 */
using UnityEngine;
using UnityEngine.Networking;

public partial class LoadWeightLightsSync : NetAuthorityBehaviour
{
  [SerializeField]
  private LoadweightSystemDescriptor _descriptor;
  
		/// <summary>
		/// Message keys assigned in the static constructor; the same key is written into outgoing
		/// messages and used to register the matching Invoke handler, so both ends must agree on
		/// it.
		/// </summary>
		private static int kCmdCmdBroadcastSetLoadweightLight;
		private static int kRpcRpcSetLoadweightLight;
		private void UNetVersion()
		{
		}

		/// <summary>
		/// Server-side entry for an incoming command: reads the light as an Int32 and casts it back
		/// to the enum; an out-of-range value passes through here and is ignored later by
		/// SetLoadweightLight's default case.
		/// </summary>
		protected static void InvokeCmdCmdBroadcastSetLoadweightLight(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				UnityEngine.Debug.LogError("Command CmdBroadcastSetLoadweightLight called on client.");
			}
			else
			{
				((LoadWeightLightsSync)obj).CmdBroadcastSetLoadweightLight((LoadweightSystemHandler.Lights)reader.ReadInt32());
			}
		}

		protected static void InvokeRpcRpcSetLoadweightLight(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				UnityEngine.Debug.LogError("RPC RpcSetLoadweightLight called on server.");
			}
			else
			{
				((LoadWeightLightsSync)obj).RpcSetLoadweightLight((LoadweightSystemHandler.Lights)reader.ReadInt32());
			}
		}

		/// <summary>
		/// Server only: packs the light into an RPC message for every client; the Int32 written
		/// here is what InvokeRpcRpcSetLoadweightLight reads, so the two must change together.
		/// </summary>
		public void CallRpcSetLoadweightLight(LoadweightSystemHandler.Lights light)
		{
			if (!NetworkServer.active)
			{
				UnityEngine.Debug.LogError("RPC Function RpcSetLoadweightLight called on client.");
			}
			else
			{
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				// Header: a zero short and message type 2, which marks an RPC (MaterialSync's
				// commands use 5).
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcSetLoadweightLight);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.Write((int)light);
				SendRPCInternal(networkWriter, 5, "RpcSetLoadweightLight");
			}
		}

		/// <summary>
		/// Runs once per type before first use, registering both handlers so incoming messages with
		/// these keys reach this class.
		/// </summary>
		static LoadWeightLightsSync()
		{
			kCmdCmdBroadcastSetLoadweightLight = -112322175;
			NetworkBehaviour.RegisterCommandDelegate(typeof(LoadWeightLightsSync), kCmdCmdBroadcastSetLoadweightLight, InvokeCmdCmdBroadcastSetLoadweightLight);
			kRpcRpcSetLoadweightLight = -910148510;
			NetworkBehaviour.RegisterRpcDelegate(typeof(LoadWeightLightsSync), kRpcRpcSetLoadweightLight, InvokeRpcRpcSetLoadweightLight);
			NetworkCRC.RegisterBehaviour("LoadWeightLightsSync", 0);
		}

		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			return base.OnSerialize(writer, forceAll);
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			base.OnDeserialize(reader, initialState);
		}

		public override void PreStartClient()
		{
			base.PreStartClient();
		}
  protected override bool ShouldAddBehaviour()
  {
    return ObjectUtil.IsNotNull(GetComponent<LoadweightSystemDescriptor>());
  }

  protected override void AddBehaviourToGameObject()
  {
    _descriptor = GetComponent<LoadweightSystemDescriptor>();
  }

  protected override void DefaultConfiguration()
  {
    sendRate = 8;
  }

  protected override void NetUpdate()
  {
    CallCmdBroadcastSetLoadweightLight(GetLoadweightLight());
  }

#region NETWORK_MODIFIY
# pragma warning disable 0618

  [Command(channel = 5)]
  protected virtual void CmdBroadcastSetLoadweightLight(LoadweightSystemHandler.Lights light)
  {
    CallRpcSetLoadweightLight(light);
  }

  [ClientRpc(channel = 5)]
  protected virtual void RpcSetLoadweightLight(LoadweightSystemHandler.Lights light)
  {
    // The authority peer is the source of the state it sent, so it skips the echo instead of
    // overwriting its own lights.
    if(hasAuthority)
      return;
    
    SetLoadweightLight(light);
  }
# pragma warning restore 0618
#endregion

  #region Private methods

  /// <summary>
  /// Reports the first active light in the order green, yellow, red; for example, green and red
  /// both active gives green. A peer without authority reports none.
  /// </summary>
  private LoadweightSystemHandler.Lights GetLoadweightLight()
  {
    if(!hasAuthority)
      return LoadweightSystemHandler.Lights.none;
    
    if(_descriptor.GreenLight.activeSelf)
      return LoadweightSystemHandler.Lights.green;
    if(_descriptor.YellowLight.activeSelf)
      return LoadweightSystemHandler.Lights.yellow;
    if(_descriptor.RedLight.activeSelf)
      return LoadweightSystemHandler.Lights.red;
    
    return LoadweightSystemHandler.Lights.none;
  }

  /// <summary>
  /// Leaves exactly one light active, or none, so the three objects never show a mixed state;
  /// unknown values leave them untouched.
  /// </summary>
  private void SetLoadweightLight(LoadweightSystemHandler.Lights light)
  {
    switch (light)
    {
      case LoadweightSystemHandler.Lights.none:
        _descriptor.GreenLight.SetActive(false);
        _descriptor.YellowLight.SetActive(false);
        _descriptor.RedLight.SetActive(false);
        break;
      case LoadweightSystemHandler.Lights.green:
        _descriptor.GreenLight.SetActive(true);
        _descriptor.YellowLight.SetActive(false);
        _descriptor.RedLight.SetActive(false);
        break;
      case LoadweightSystemHandler.Lights.yellow:
        _descriptor.GreenLight.SetActive(false);
        _descriptor.YellowLight.SetActive(true);
        _descriptor.RedLight.SetActive(false);
        break;
      case LoadweightSystemHandler.Lights.red:
        _descriptor.GreenLight.SetActive(false);
        _descriptor.YellowLight.SetActive(false);
        _descriptor.RedLight.SetActive(true);
        break;
      default:
        return;
    }
  }

  #endregion
}
