/*
 * Sends each child MaterialDescriptor's BlockColorElement from the authority peer so other peers
 * build matching materials. NetUpdate broadcasts an index and value pair per descriptor through
 * CmdBroadcast, which the server relays as Rpc. A receiving peer without authority creates a
 * MaterialCreator for that index from its own descriptor, applies the value and initializes it in
 * Instructor mode. Once a creator exists for every descriptor, the initialized flag ends both
 * sending and receiving on that peer.
 */
using System.Collections.Generic;
using System.Linq;
using TellaDor.Graphics;
using TellaDor.SimulatorModes;
using UnityEngine;
using UnityEngine.Networking;

public class MaterialSync : NetAuthorityBehaviour
{
  public List<MaterialDescriptor> _descriptors = new List<MaterialDescriptor>();
  /// <summary>
  /// Keyed by descriptor index; an entry's presence is what marks that index as done.
  /// </summary>
  public Dictionary<int, MaterialCreator> _creators = new Dictionary<int, MaterialCreator>();
  private bool initialized = false;
  
  
		private static int kCmdCmdBroadcast;
		private static int kRpcRpc;
		private void UNetVersion()
		{
		}

		protected static void InvokeCmdCmdBroadcast(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				UnityEngine.Debug.LogError("Command CmdBroadcast called on client.");
			}
			else
			{
				((MaterialSync)obj).CmdBroadcast((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
			}
		}

		/// <summary>
		/// On a host the command runs directly without a message; a pure client serializes it as
		/// message type 5.
		/// </summary>
		public void CallCmdBroadcast(int i, int blockColorElement)
		{
			if (!NetworkClient.active)
			{
				UnityEngine.Debug.LogError("Command function CmdBroadcast called on server.");
			}
			else if (base.isServer)
			{
				CmdBroadcast(i, blockColorElement);
			}
			else
			{
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)5);
				networkWriter.WritePackedUInt32((uint)kCmdCmdBroadcast);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				// Packed uint of an int round-trips: -1 is written as 4294967295 and read back as
				// -1 by the int cast in InvokeCmdCmdBroadcast.
				networkWriter.WritePackedUInt32((uint)i);
				networkWriter.WritePackedUInt32((uint)blockColorElement);
				SendCommandInternal(networkWriter, 5, "CmdBroadcast");
			}
		}

		protected static void InvokeRpcRpc(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				UnityEngine.Debug.LogError("RPC Rpc called on server.");
			}
			else
			{
				((MaterialSync)obj).Rpc((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
			}
		}

		public void CallRpc(int i, int blockColorElement)
		{
			if (!NetworkServer.active)
			{
				UnityEngine.Debug.LogError("RPC Function Rpc called on client.");
			}
			else
			{
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpc);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)i);
				networkWriter.WritePackedUInt32((uint)blockColorElement);
				SendRPCInternal(networkWriter, 5, "Rpc");
			}
		}

		static MaterialSync()
		{
			kCmdCmdBroadcast = 783379231;
			NetworkBehaviour.RegisterCommandDelegate(typeof(MaterialSync), kCmdCmdBroadcast, InvokeCmdCmdBroadcast);
			kRpcRpc = 1824938904;
			NetworkBehaviour.RegisterRpcDelegate(typeof(MaterialSync), kRpcRpc, InvokeRpcRpc);
			NetworkCRC.RegisterBehaviour("MaterialSync", 0);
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
  protected override void NetUpdate()
  {
    if(initialized)
      return;
    
    if (_descriptors == null || _descriptors.Count == 0)
      return;

    for (int i = 0; i < _descriptors.Count; i++)
    {
      CallCmdBroadcast(i, _descriptors[i].BlockColorElement);
      
      MaterialDescriptor descriptor = _descriptors[i];

      CallCmdBroadcast(i, descriptor.BlockColorElement);
    }
  }
  
#region NETWORK_MODIFIY
# pragma warning disable 0618

  [Command(channel = 5)]
  private void CmdBroadcast(int i, int blockColorElement)
  {
    CallRpc(i, blockColorElement);
  }

  [ClientRpc(channel = 5)]
  private void Rpc(int i, int blockColorElement)
  {
    // Repeated messages for an index already created are ignored, so rebroadcasts on later updates
    // add nothing after the first arrival.
    if(initialized || hasAuthority || _creators.ContainsKey(i))
      return;


    // The index looks up the receiver's own _descriptors list, so both peers must collect
    // descriptors in the same order, and an index past its end throws.
    _creators.Add(i, DescriptorCreators<MaterialDescriptor, MaterialCreator>.CreateWithDescriptor(_descriptors[i]));

    _creators[i].Descriptor.BlockColorElement = blockColorElement;
    _creators[i].InitializeCreator(Mode.Instructor);
    
    // Example: with three descriptors, the third distinct index to arrive sets initialized.
    if (_creators.Count == _descriptors.Count)
    {
      initialized = true;
    }
  }
# pragma warning restore 0618
#endregion

  protected override bool ShouldAddBehaviour()
  {
    // Fills _descriptors from the children at this point, so the list NetUpdate and Rpc use is the
    // one gathered here.
    _descriptors.AddRange(GetComponentsInChildren<MaterialDescriptor>());
    
    return ObjectUtil.IsNotNull(_descriptors) 
           && _descriptors.Any()
           && ObjectUtil.IsNotNull(_descriptors[0]);
  }

  protected override void AddBehaviourToGameObject()
  {
  }

  protected override void DefaultConfiguration()
  {
    sendRate = 1;
  }
  
  private void OnDestroy()
  {
    _descriptors.Clear();
    _descriptors = null;
    _creators.Clear();
    _creators = null;
  }
}
