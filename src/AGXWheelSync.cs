/*
 * Streams wheel spin and steering from the vehicle's AGX constraints to remote copies and replays
 * them on the wheel graphics. On the authority, `NetUpdate` calls `SendWheels`, which sends one
 * `CmdSendWheel` per wheel and then `CmdFinishStream` with a timestamp; the server relays each of
 * these as an RPC. Non-authority peers fill `_tempPackages` from `RpcReceiveWheel` and, on
 * `RpcFinishStream`, push a snapshot of it onto `_timeLine`. `FixedUpdate` then advances a local
 * clock and interpolates between a from and a to snapshot, rotating each graphic wheel. The
 * `wheels` list, `_tempPackages` and every snapshot share one wheel index order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AGXUnity;
using ModestTree;
using UnityEngine;
using UnityEngine.Networking;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using VehicleDynamics.Components;
using VehicleDynamics.Descriptors.Algoryx;
using VehicleDynamics.Input;
using Zenject;
using DebugUtils = VehicleDynamics.DebugUtils;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Sincroniza en remoto la rotacion y el estado de las ruedas en AGX
/// </summary>
public class AGXWheelSync : NetAuthorityBehaviour
{
    [Inject] private IVehicleService vehicleService;

    /// <summary>
    /// Pairs a graphic wheel with the physics constraints read on the authority. The constraints
    /// stay null until `MainFillPhysicsWheels` runs, and a null `SteerConstraint` is sent as zero
    /// steer.
    /// </summary>
    [Serializable]
    public class AGXWheelGraphicsPair
    {
        public Transform GraphicWheel;

        public Constraint AngSpeedConstraint; //Wheel
        public Constraint SteerConstraint; //Steering 

        public AGXWheelGraphicsPair(Transform graphicWheel)
        {
            this.GraphicWheel = graphicWheel;
        }
    }

    /// <summary>
    /// Filled by `AddBehaviourToGameObject` in the descriptor's wheel order; a wheel's position in
    /// this list is the index sent over the network.
    /// </summary>
    public List<AGXWheelGraphicsPair> wheels = new List<AGXWheelGraphicsPair>();

    /// <summary>
    /// Runs on the server and forwards the values unchanged to clients through `RpcReceiveWheel`;
    /// every message in this class uses channel 4.
    /// </summary>
    [Command(channel = 4)]
    protected void CmdSendWheel(int i, float angularPosition, float steerAngle)
    {
        CallRpcReceiveWheel(i, angularPosition, steerAngle);
    }

    [ClientRpc(channel = 4)]
    void RpcReceiveWheel(int i, float angularPosition, float steerAngle)
    {
        // Ignored on the authority, and also until the first `RpcFinishStream` has set
        // `_newPackage`, so wheel data arriving before that is dropped.
        if (!CanStartInterpolation() || hasAuthority)
        {
            return;
        }

        // `NetStart` sized `_tempPackages` to the wheel count, so out-of-range indices are
        // discarded.
        if (_tempPackages.Count <= i)
        {
            return;
        }

        // Angular velocity is not transmitted and is stored as zero.
        _tempPackages[i] = new WheelPackage(i, angularPosition, 0.0f, steerAngle);
    }

    [Command(channel = 4)]
    protected void CmdFinishStream(float timeStamp)
    {
        CallRpcFinishStream(timeStamp);
    }

    [ClientRpc(channel = 4)]
    void RpcFinishStream(float timeStamp)
    {
        if (hasAuthority)
        {
            return;
        }

        // The first finish message only arms reception and is dropped, because the wheel values
        // before it were rejected.
        if (!CanStartInterpolation())
        {
            _newPackage = true;
            return;
        }

        InterpolationPackage p = new InterpolationPackage();
        p.timeStamp = timeStamp;
        // Copies the structs, so later `RpcReceiveWheel` calls cannot alter a snapshot already on
        // the stack.
        p.packages = new List<WheelPackage>(_tempPackages);

        _timeLine.Push(p);
        // This only starts playback when none is running and at least two snapshots are stacked;
        // after that, `ChangePackage` consumes the stack.
        StartInterpolation();
    }

    protected override bool ShouldAddBehaviour()
    {
        return ObjectUtil.IsNotNull(GetComponent<AGXFrontForkPartsDescriptor>());
    }

    protected override void AddBehaviourToGameObject()
    {
        foreach (Transform wheel in GetComponent<AGXFrontForkPartsDescriptor>().Wheels)
        {
            wheels.Add(new AGXWheelGraphicsPair(wheel));
            NetGameObjectUtils.AddNetChild(gameObject, wheel.gameObject, false);
        }
    }

    protected override void DefaultConfiguration()
    {
        sendRate = 6;
    }

    protected override void NetStart()
    {
        // One default entry per wheel. `wheels` must already be filled at this point, or
        // `RpcReceiveWheel` rejects every index.
        for (int ii = 0; ii < wheels.Count; ii++)
        {
            _tempPackages.Add(new WheelPackage());
        }

        // Without a vehicle service there is no ready event to wait for, so sending is enabled at
        // once.
        if (ObjectUtil.IsNull(vehicleService))
        {
            _isInitialized = true;
            return;
        }

        vehicleService.SubscribeVehicleReady(OnReady);
    }


    protected override void NetUpdate()
    {
        // Sending waits until `OnReady` has bound the constraints, or until `NetStart` found no
        // service.
        if (_isInitialized)
        {
            SendWheels(Time.timeSinceLevelLoad);
        }
    }

    //2.1 read from algoryx and send wheel info
    protected virtual void SendWheels(float timeStamp)
    {
        // Angular position is sent as read and converted from radians in `SetWheelTransform`.
        // Steering is converted to degrees here and applied unchanged by the receiver.
        for (int ii = 0; ii < wheels.Count; ii++)
        {
            wheels[ii].AngSpeedConstraint.GetCurrentSpeed();
            float ang = wheels[ii].AngSpeedConstraint.GetCurrentAngle();
            float steering = (wheels[ii].SteerConstraint != null)
                ? wheels[ii].SteerConstraint.GetCurrentAngle()
                : 0.0f;
            CallCmdSendWheel(ii, ang, steering * Mathf.Rad2Deg);
        }

        // Closes the round after all wheel messages; the authority's level time becomes the
        // snapshot timestamp on receivers.
        CallCmdFinishStream(timeStamp);
    }

    //3.1 Receive all the info
    [Serializable]
    struct WheelPackage
    {
        /// <summary>
        /// One wheel's received state; entries created by `NetStart` keep the default values until
        /// data arrives.
        /// </summary>
        [SerializeField] public int Index { get; set; }
        public float AngularPosition { get; set; }
        public float AngularVelocity { get; set; }
        public float SteerAngle { get; set; }

        public WheelPackage(int index, float angularPosition, float angularVelocity, float steerAngle) : this()
        {
            Index = index;
            AngularPosition = angularPosition;
            AngularVelocity = angularVelocity;
            SteerAngle = steerAngle;
        }
    }

    /// <summary>
    /// Latest received value per wheel for the round in progress; it is overwritten in place and
    /// never cleared.
    /// </summary>
    private List<WheelPackage> _tempPackages = new List<WheelPackage>();

    /// <summary>
    /// One completed round: the authority's timestamp plus a copy of every wheel's state.
    /// </summary>
    private class InterpolationPackage
    {
        public float timeStamp;
        public List<WheelPackage> packages = new List<WheelPackage>();
    }


    /// <summary>
    /// Playback runs from `_fromPackage` toward `_toPackage`; only `StartInterpolation` and
    /// `ChangePackage` assign them.
    /// </summary>
    private InterpolationPackage _fromPackage;
    private InterpolationPackage _toPackage;

    /// <summary>
    /// A stack, so `Pop` returns the newest snapshot. `ChangePackage` clears it after each switch,
    /// so older snapshots are discarded rather than replayed.
    /// </summary>
    private Stack<InterpolationPackage> _timeLine = new Stack<InterpolationPackage>();

    private bool _isInitialized;

    /// <summary>
    /// Set by the first `RpcFinishStream` and never reset here; `CanStartInterpolation` stays false
    /// until then.
    /// </summary>
    private bool _newPackage;

    private bool _interpolating;

    //Maximum delay before forcing interpolation to the right time
    private const float MaxDelay = 0.50f;

    /// <summary>
    /// Time since playback left `_fromPackage`; divided by the snapshot gap, it gives the lerp
    /// fraction.
    /// </summary>
    private float _deltaSyncTime = 0.0f;

    /// <summary>
    /// Local playback clock on the authority's timestamp scale, restarted `_delay` behind the from
    /// snapshot.
    /// </summary>
    private float _syncTime = 0.0f;
    private float _delay = 0.33f;

    private const float pi2 = Mathf.PI * 2.0f;

    private void FixedUpdate()
    {
        // Only non-authority peers replay; inside `FixedUpdate`, `Time.deltaTime` is the fixed
        // timestep.
        if (hasAuthority)
        {
            return;
        }

        _syncTime += Time.deltaTime;
        _deltaSyncTime += Time.deltaTime;
        Interpolate();
    }

    private void OnReady()
    {
        ConfigurableVehicle conVee = GetComponentInParent<ConfigurableVehicle>();
        // With no `ConfigurableVehicle` among the parents, this returns before `_isInitialized` is
        // set, so the authority never sends.
        if (ObjectUtil.IsNull(conVee))
        {
            return;
        }

        SteerAxleAGX phySteerAxle = conVee.GetInteriorComponent<SteerAxleAGX>();
        PowerTrainAGX powertrain = conVee.GetInteriorComponent<PowerTrainAGX>();
        BrakeSystemAGX fBrake = conVee.GetInteriorComponent<BrakeSystemAGX>();
        // The explicit cast throws if `IWheels` is another implementation; a null result casts to
        // null.
        BasicWheelsAGX fWheels = (BasicWheelsAGX) conVee.GetInteriorComponent<IWheels>();

        Assert.IsNotNull(fWheels);

        if (fWheels != null)
        {
            MainFillPhysicsWheels(fWheels.WheelsAgx);
        }
            

        _isInitialized = true;
    }

    private void MainFillPhysicsWheels(WheelsAGX phyWheels)
    {
        // Flattens axles in order, and the wheels of each axle in order, then assigns constraints
        // by that flat index. For example, with two axles of two wheels, axle 0 fills `wheels[0]`
        // and `wheels[1]` and axle 1 fills `wheels[2]` and `wheels[3]`. `wheels` must follow the
        // same order and hold at least as many entries.
        List<WheelsAGX.WheelAGXComponents> tempPhWheels = new List<WheelsAGX.WheelAGXComponents>();

        for (int i = 0; i < phyWheels.Axles.Count; i++)
        {
            for (int j = 0; j < phyWheels.Axles[i].Wheels.Count; j++)
            {
                tempPhWheels.Add(phyWheels.Axles[i].Wheels[j]);
            }
        }

        if (tempPhWheels.Count != 0)
        {
            for (int i = 0; i < tempPhWheels.Count; i++)
            {
            
                wheels[i].SteerConstraint = tempPhWheels[i].SteerConstraint;
                wheels[i].AngSpeedConstraint = tempPhWheels[i].AngularConstraint;
            }
        }

        tempPhWheels.Clear();
        tempPhWheels = null;
    }

    private void ChangePackage()
    {
        // Positive once the clock has passed the target snapshot. Example: target at 10.00, clock
        // at 10.05 and newest snapshot at 10.17 give remaining 0.05. That becomes
        // `_deltaSyncTime`, the from snapshot becomes 10.00 and the target 10.17. The 0.17 gap is
        // under `MaxDelay`, so the stack is cleared.
        float remainingTime = _syncTime - _toPackage.timeStamp;

        // The target has passed and nothing is stacked, so playback stops with the wheels at their
        // last rotation. `StartInterpolation` needs two new snapshots to resume.
        if (remainingTime > 0 && _timeLine.IsEmpty())
        {
            _interpolating = false;
            return;
        }

        // Switches only when the newest snapshot differs from the current target. Carrying the
        // overshoot into `_deltaSyncTime` keeps the step continuous.
        if (remainingTime > 0 && Math.Abs(_timeLine.Peek().timeStamp - _toPackage.timeStamp) > 0)
        {
            //Set the delta sync time to remaining time
            _deltaSyncTime = remainingTime;

            _fromPackage = _toPackage;

            _toPackage = _timeLine.Pop();

            // When the new target lies more than `MaxDelay` after the old one and another snapshot
            // is waiting, that snapshot becomes the start. The clock is reset `_delay` behind it,
            // so playback does not stretch across the long gap.
            if (_toPackage.timeStamp - _fromPackage.timeStamp > MaxDelay && !_timeLine.IsEmpty())
            {
                _fromPackage = _timeLine.Pop();
                _syncTime = _fromPackage.timeStamp - _delay;
            }

            _timeLine.Clear();
        }
    }

    private float GetStep()
    {
        // Fraction of the gap between the two snapshots that has elapsed. For example, 0.1 s into
        // a 0.17 s gap gives about 0.59. `Mathf.Lerp` clamps it to [0,1], so any overshoot holds
        // the target pose.
        float timeDiference = _toPackage.timeStamp - _fromPackage.timeStamp;

        return (_deltaSyncTime / timeDiference);
    }

    //3.5 Actual interpolation
    private void Interpolate()
    {
        if (!_interpolating)
        {
            return;
        }

        ChangePackage();

        float lerpStep = GetStep();

        // Snapshots are copies of `_tempPackages`, so they hold one entry per wheel in the same
        // order.
        for (int ii = 0; ii < wheels.Count; ii++)
        {
            float steerAngle = Mathf.Lerp(_fromPackage.packages[ii].SteerAngle, _toPackage.packages[ii].SteerAngle, lerpStep);
            float ang = Mathf.Lerp(_fromPackage.packages[ii].AngularPosition, _toPackage.packages[ii].AngularPosition, lerpStep);
            SetWheelTransform(ii, ang, steerAngle, _syncTime - _fromPackage.timeStamp);
        }
        
    }

    //4 Setup the new transform to the wheel
    private void SetWheelTransform(int index, float angPos, float steerAngle, float t)
    {
        float newAngular = angPos * Mathf.Rad2Deg;
        // Spin becomes the X Euler angle and steering the Y angle. This replaces the whole local
        // rotation of the graphic wheel.
        wheels[index].GraphicWheel.localRotation = Quaternion.Euler(newAngular, steerAngle, 0.0f);
    }

    private void StartInterpolation()
    {
        if (_interpolating)
        {
            return;
        }

        if (_timeLine.Count < 2)
        {
            return;
        }

        // The stack is LIFO, so the newest snapshot becomes the target and the one before it the
        // start.
        _toPackage = _timeLine.Pop();
        _fromPackage = _timeLine.Pop();

        // Because the clock starts `_delay` before the older snapshot, the first switch comes
        // late, giving later snapshots time to arrive. Example: from 10.00 and to 10.17 start the
        // clock at 9.67. The step reaches 1 after 0.17 s, and the switch happens after 0.50 s.
        _syncTime = _fromPackage.timeStamp - _delay;
        _deltaSyncTime = 0.0f;

        _interpolating = true;
    }

    private bool CanStartInterpolation()
    {
        // On a non-authority peer this reduces to `_newPackage`; both callers return early on the
        // authority anyway.
        return (_isInitialized || !hasAuthority) && _newPackage;
    }

    #region AutoGeneratedNetworkCode
    private void UNetVersion()
    {
    }

    /// <summary>
    /// Server-side handler, registered in the static constructor. It reads the packed index and two
    /// floats in the order `CallCmdSendWheel` writes them, so both sides must change together.
    /// </summary>
    protected static void InvokeCmdCmdSendWheel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendWheel called on client.");
        }
        else
        {
            ((AGXWheelSync)obj).CmdSendWheel((int)reader.ReadPackedUInt32(), reader.ReadSingle(),
                reader.ReadSingle());
        }
    }

    protected static void InvokeCmdCmdFinishStream(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFinishStream called on client.");
        }
        else
        {
            ((AGXWheelSync)obj).CmdFinishStream(reader.ReadSingle());
        }
    }

    public void CallCmdSendWheel(int i, float angularPosition, float steerAngle)
    {
        // A host runs the command directly. A pure client writes the header, the command id, this
        // object's `netId` and the arguments, then sends them on channel 4.
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendWheel called on server.");
        }
        else if (isServer)
        {
            CmdSendWheel(i, angularPosition, steerAngle);
        }
        else
        {
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)5);
            writer.WritePackedUInt32((uint)kCmdCmdSendWheel);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.WritePackedUInt32((uint)i);
            writer.Write(angularPosition);
            writer.Write(steerAngle);
            SendCommandInternal(writer, 4, "CmdSendWheel");
        }
    }

    public void CallCmdFinishStream(float timeStamp)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFinishStream called on server.");
        }
        else if (isServer)
        {
            CmdFinishStream(timeStamp);
        }
        else
        {
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)5);
            writer.WritePackedUInt32((uint)kCmdCmdFinishStream);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.Write(timeStamp);
            SendCommandInternal(writer, 4, "CmdFinishStream");
        }
    }

    /// <summary>
    /// Client-side handler mirroring `CallRpcReceiveWheel`'s write order: packed index, angular
    /// position, steer angle.
    /// </summary>
    protected static void InvokeRpcRpcReceiveWheel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcReceiveWheel called on server.");
        }
        else
        {
            ((AGXWheelSync)obj).RpcReceiveWheel((int)reader.ReadPackedUInt32(), reader.ReadSingle(),
                reader.ReadSingle());
        }
    }

    protected static void InvokeRpcRpcFinishStream(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFinishStream called on server.");
        }
        else
        {
            ((AGXWheelSync)obj).RpcFinishStream(reader.ReadSingle());
        }
    }

    public void CallRpcReceiveWheel(int i, float angularPosition, float steerAngle)
    {
        // Only an active server may send. The layout matches the command, but the message goes out
        // as an RPC with its own id.
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcReceiveWheel called on client.");
        }
        else
        {
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)2);
            writer.WritePackedUInt32((uint)kRpcRpcReceiveWheel);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.WritePackedUInt32((uint)i);
            writer.Write(angularPosition);
            writer.Write(steerAngle);
            SendRPCInternal(writer, 4, "RpcReceiveWheel");
        }
    }

    public void CallRpcFinishStream(float timeStamp)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFinishStream called on client.");
        }
        else
        {
            NetworkWriter writer = new NetworkWriter();
            writer.Write((short)0);
            writer.Write((short)2);
            writer.WritePackedUInt32((uint)kRpcRpcFinishStream);
            writer.Write(GetComponent<NetworkIdentity>().netId);
            writer.Write(timeStamp);
            SendRPCInternal(writer, 4, "RpcFinishStream");
        }
    }

    /// <summary>
    /// Registers each handler under a fixed id before any instance exists; peers must agree on
    /// these ids for messages to reach the right handler.
    /// </summary>
    static AGXWheelSync()
    {
        kCmdCmdSendWheel = -613137393;
        NetworkBehaviour.RegisterCommandDelegate(typeof(AGXWheelSync), kCmdCmdSendWheel,
            new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSendWheel));
        kCmdCmdFinishStream = 849407255;
        NetworkBehaviour.RegisterCommandDelegate(typeof(AGXWheelSync), kCmdCmdFinishStream,
            new NetworkBehaviour.CmdDelegate(InvokeCmdCmdFinishStream));
        kRpcRpcReceiveWheel = 1661394994;
        NetworkBehaviour.RegisterRpcDelegate(typeof(AGXWheelSync), kRpcRpcReceiveWheel,
            new NetworkBehaviour.CmdDelegate(InvokeRpcRpcReceiveWheel));
        kRpcRpcFinishStream = 932839405;
        NetworkBehaviour.RegisterRpcDelegate(typeof(AGXWheelSync), kRpcRpcFinishStream,
            new NetworkBehaviour.CmdDelegate(InvokeRpcRpcFinishStream));
        NetworkCRC.RegisterBehaviour("AGXWheelSync", 0);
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

    static int kCmdCmdSendWheel;
    static int kRpcRpcReceiveWheel;
    static int kCmdCmdFinishStream;
    static int kRpcRpcFinishStream;
    #endregion
}
