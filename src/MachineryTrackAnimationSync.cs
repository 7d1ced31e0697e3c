/*
 * Replicates the left and right track animators' Speed parameter from the authority peer to the
 * others. NetUpdate walks every layer of both animators and sends one command per layer. The
 * server relays each command through CallRpcSetTrackAnimator, and clients without authority apply
 * it in SetLocalAnimator. When an incoming speed is near zero, the local value is eased to zero by
 * the CRLerpTo0 coroutine instead of being snapped. One coroutine handle is kept per side so a
 * newer message can cancel a running ramp, and NetStart caches the animators from the
 * TracksDescriptor found in AddBehaviourToGameObject.
 */
using System.Collections;
using TellaDor.SimulatorModes;
using UnityEngine;
using UnityEngine.Networking;

public partial class MachineryTrackAnimationSync : NetAuthorityBehaviour
{
  [SerializeField] 
  private TracksDescriptor _trackDescriptor;
  private AnimatorStateInfo _leftAnimatorStateInfo;
  private AnimatorStateInfo _rightAnimatorStateInfo;
  private Animator _leftAnimator;
  private Animator _rightAnimator;
  
  private Coroutine _leftCoroutine;
  private Coroutine _rightCoroutine;

  
  /// <summary>
  /// _lerpDuration is the ramp length in seconds; _threshold is the absolute incoming speed at or
  /// below which a ramp to zero starts.
  /// </summary>
  [SerializeField] private float _lerpDuration = 0.5f;
  [SerializeField] private float _threshold = 0.2f;

  
  

  private static int kCmdCmdBroadcastSetTracksAnimator;
		private static int kRpcRpcSetTrackAnimator;
		private void UNetVersion()
		{
		}

		protected static void InvokeCmdCmdBroadcastSetTracksAnimator(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkServer.active)
			{
				UnityEngine.Debug.LogError("Command CmdBroadcastSetTracksAnimator called on client.");
			}
			else
			{
				((MachineryTrackAnimationSync)obj).CmdBroadcastSetTracksAnimator(reader.ReadBoolean(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle());
			}
		}

		protected static void InvokeRpcRpcSetTrackAnimator(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				UnityEngine.Debug.LogError("RPC RpcSetTrackAnimator called on server.");
			}
			else
			{
				((MachineryTrackAnimationSync)obj).RpcSetTrackAnimator(reader.ReadBoolean(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle());
			}
		}

		/// <summary>
		/// Server only: writes side, layer, state hash, time and speed in the order
		/// InvokeRpcRpcSetTrackAnimator reads them back; layer and hash go through packed uint and
		/// come back as the same int, e.g. -5 round-trips to -5.
		/// </summary>
		public void CallRpcSetTrackAnimator(bool left, int layer, int stateNameHash, float normalizedTime, float speed)
		{
			if (!NetworkServer.active)
			{
				UnityEngine.Debug.LogError("RPC Function RpcSetTrackAnimator called on client.");
			}
			else
			{
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcSetTrackAnimator);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.Write(left);
				networkWriter.WritePackedUInt32((uint)layer);
				networkWriter.WritePackedUInt32((uint)stateNameHash);
				networkWriter.Write(normalizedTime);
				networkWriter.Write(speed);
				SendRPCInternal(networkWriter, 5, "RpcSetTrackAnimator");
			}
		}

		static MachineryTrackAnimationSync()
		{
			kCmdCmdBroadcastSetTracksAnimator = 1372238002;
			NetworkBehaviour.RegisterCommandDelegate(typeof(MachineryTrackAnimationSync), kCmdCmdBroadcastSetTracksAnimator, InvokeCmdCmdBroadcastSetTracksAnimator);
			kRpcRpcSetTrackAnimator = 1634049352;
			NetworkBehaviour.RegisterRpcDelegate(typeof(MachineryTrackAnimationSync), kRpcRpcSetTrackAnimator, InvokeRpcRpcSetTrackAnimator);
			NetworkCRC.RegisterBehaviour("MachineryTrackAnimationSync", 0);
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
    // Speed is read from the whole animator, so each layer's message carries the same speed value;
    // a two-layer animator sends two commands per side each update.
    for (int i = 0; i < _trackDescriptor.leftTrack.layerCount; i++)
    {
      _leftAnimatorStateInfo = _trackDescriptor.leftTrack.GetCurrentAnimatorStateInfo(i);
      var speed = _trackDescriptor.leftTrack.GetFloat("Speed");
      CallCmdBroadcastSetTracksAnimator(true, i, _leftAnimatorStateInfo.shortNameHash, 
        _leftAnimatorStateInfo.normalizedTime, speed);
    }

    for (int i = 0; i < _trackDescriptor.rightTrack.layerCount; i++)
    {
      _rightAnimatorStateInfo = _trackDescriptor.rightTrack.GetCurrentAnimatorStateInfo(i);
      var speed = _trackDescriptor.rightTrack.GetFloat("Speed");
      CallCmdBroadcastSetTracksAnimator(false, i, _rightAnimatorStateInfo.shortNameHash, 
        _rightAnimatorStateInfo.normalizedTime, speed);
    }
  }
  
  protected override bool ShouldAddBehaviour()
  {
    return ObjectUtil.IsNotNull(GetComponent<TracksDescriptor>());
  }

  protected override void AddBehaviourToGameObject()
  {
    _trackDescriptor = GetComponent<TracksDescriptor>();
  }

  protected override void DefaultConfiguration()
  {
    sendRate = 8;
  }

  
#region NETWORK_MODIFIY
# pragma warning disable 0618

  [Command(channel = 5)]
  protected virtual void CmdBroadcastSetTracksAnimator(bool left, int layer, int stateNameHash, float normalizedTime, float speed)
  {
    CallRpcSetTrackAnimator(left, layer, stateNameHash, normalizedTime, speed);
  }

  [ClientRpc(channel = 5)]
  protected virtual void RpcSetTrackAnimator(bool left, int layer, int stateNameHash, float normalizedTime, float speed)
  {
    // The authority peer produced these values, so it doesn't apply its own echo.
    if(hasAuthority)
      return;
    
    SetLocalAnimator(left, layer, stateNameHash, normalizedTime, speed);
  }
#pragma warning restore 0618
#endregion

  
  #region Private methods
  
  protected override void NetStart()
  {
    _rightAnimator = _trackDescriptor.rightTrack;
    _leftAnimator = _trackDescriptor.leftTrack;
  }
  
  /// <summary>
  /// Any running ramp for that side is stopped first so two coroutines never write Speed at once.
  /// Example with threshold 0.2: incoming 0.1 while the animator holds 1.5 starts a ramp from 1.5
  /// to 0; incoming 0.1 while it already holds 0 sets 0.1 directly; incoming 0.8 is set directly.
  /// </summary>
  private void SetLocalAnimator(bool left, int layer, int stateNameHash, float normalizedTime, float speed)
  {
    var absSpeed = Mathf.Abs(speed);
    if (left)
    {
      // Null until NetStart has run, so earlier messages are dropped.
      if (_leftAnimator != null)
      {
        if (_leftCoroutine != null)
          StopCoroutine(_leftCoroutine);
        if (absSpeed <= _threshold && _leftAnimator.GetFloat("Speed")!=0)
        {
          _leftCoroutine = StartCoroutine(CRLerpTo0(_leftAnimator));
          return;
        }

        _leftAnimator.SetFloat("Speed",speed);
      }
    }
    else
    {
      if (_rightAnimator != null)
      {
        if (_rightCoroutine != null)
          StopCoroutine(_rightCoroutine);
        
        if (absSpeed <= _threshold && _rightAnimator.GetFloat("Speed") != 0)
        {
          _rightCoroutine = StartCoroutine(CRLerpTo0(_rightAnimator));
          return;
        }

        _rightAnimator.SetFloat("Speed", speed);
      }

    }
  }

  /// <summary>
  /// Copies the duration at start so later inspector changes don't alter a running ramp. With start
  /// 2, duration 0.5 and frames of 0.1 s, Speed goes 1.6, 1.2, 0.8, 0.4, 0; the clamp keeps the
  /// last step from overshooting, and the final SetFloat ensures exactly 0, also when the duration
  /// is zero or negative and the loop never runs.
  /// </summary>
  IEnumerator CRLerpTo0(Animator targetAnimator)
  {
    var startSpeed = targetAnimator.GetFloat("Speed");
    
    float elapsedTime = 0f;
    float clampedTime;
    float lerpDuration = _lerpDuration;
    float lerpValue;
    
    while (elapsedTime < lerpDuration)
    {
      elapsedTime += Time.deltaTime;
            
      clampedTime = Mathf.Clamp01(elapsedTime / lerpDuration);
      lerpValue = Mathf.Lerp(startSpeed, 0, clampedTime);
      targetAnimator.SetFloat("Speed", lerpValue);
      yield return null;
    }
    
    targetAnimator.SetFloat("Speed", 0);
  }

  #endregion

}
