/*
 * Builds a tracked dozer's AGX power line and drives it each frame from stick, throttle, brake and
 * gear-lever input. Initialize chains the engine, a torque converter, the gearbox gear and a
 * locked centre differential into one clutch per side. Each clutch feeds a locked side
 * differential that splits into six gear-to-wheel branches, each with its own brake hinge.
 * OnUpdate turns sideways input and the lever into one gear ratio per side, which
 * SetGearDirectionTracks writes to that side's six gears while toggling its clutch. The spawn
 * hooks and StartEngine(false) tear down and rebuild the whole power line.
 */
using AGXUnity;
using System;
using AGXUnity.Utils;
using Rewired;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using agxDriveTrain;
using agxPowerLine;
using agx;

public class DozerDriveTrain : DriveTrainController, ITracksAGX, IDeceleratorThrottle, IThrotle
{
    #region Components
    private DozerGearBox dozerGearBox;

    #endregion

    [SerializeField] private float gearRatioValue = 100f;
    [SerializeField] private AGXUnity.Constraint _leftSprocket;
    [SerializeField] private AGXUnity.Constraint _rightSprocket;

    private Hinge _leftHinge;
    private Hinge _rightHinge;
    private TorqueConverter _torqueConverter;
    private DryClutch _rightClutch;
    private Gear _rightGear;
    private DryClutch _leftClutch;
    private Gear _leftGear;
    private Differential _differential;
    [SerializeField] private bool _enableEngine;

    private Hinge _leftBrakeHinge;

    private Hinge _rightBrakeHinge;
    /// <summary>
    /// Brake torque is a position times a strength: below brakeThreshold the pedal value scales
    /// brakeMinStrength, while at or above it, or with the parking brake, maxBrakeForce scales
    /// brakeMaxStrength; see SetBrake for numbers.
    /// </summary>
    [SerializeField] private float brakeMaxStrength = 250000;
    [SerializeField] private float brakeMinStrength = 40000;
    [SerializeField] private float brakeThreshold = 0.5f;
    [SerializeField] private float maxBrakeForce = 4;
    [SerializeField] private bool brake;
    [SerializeField, Range(0, 1f)] private float brakeValue;
	
	[SerializeField] private bool _rightClutchBool;
	[SerializeField] private bool _leftClutchBool;
	[SerializeField, Range(-1f, 1f)] private float _rightGearRange;
	[SerializeField, Range(-1f, 1f)] private float _leftGearRange;
    [SerializeField] private AGXUnity.RigidBody _bodyRigidbody;
    [SerializeField] private float _middleRpms;

    /// <summary>
    /// Target engine RPM per throttle notch; CalculateCustomRPM indexes it with NormalizedThrotle *
    /// 6 rounded, so the seven entries cover notches 0 to 6.
    /// </summary>
    private float[] rpmByThrottlePosition = new float[] { 800, 1000, 1200, 1400, 1600, 1675, 1750 };

    [Range(0, 1f)][SerializeField] public float minThrottleReference;
    [Range(0, 1f)][SerializeField] public float maxThrottleReference;
    [SerializeField] private float throttleMod = 0.2f;

    /// <summary>
    /// Each side needs at least six hinge constraints: Initialize reads indices 0 to 5 and calls
    /// asHinge on each, making one actuator per wheel.
    /// </summary>
    [Space] [SerializeField] AGXUnity.Constraint[] leftWheels;

    [SerializeField] AGXUnity.Constraint[] rightWheels;
    [SerializeField] private float animationMod = 2f;
    [SerializeField] private float animationTurningModLow = 0.05f;
    [SerializeField] private float animationTurningModMax = 0.2f;
    /// <summary>
    /// One track's ratio is lerped from 1 toward steeringStrongGearRange and the other toward
    /// steeringWeakGearRange as the stick nears maxTurnThreshold; past that threshold the tracks
    /// counter-rotate at plus or minus counterRotationTurnGearRange.
    /// </summary>
    [SerializeField] private float steeringWeakGearRange = 2.5f;
    [SerializeField] private float steeringStrongGearRange = 0.8f;
    [SerializeField] private float counterRotationTurnGearRange = 3.9f;
    [SerializeField] private float counterRotationLerpSpeed = 50f;
    [SerializeField] private float maxTurnThreshold = 0.6f;
    /// <summary>
    /// Six per-wheel gears and brake hinges per side, filled by Initialize in wheel order;
    /// SetGearValueLeft and SetGearValueRight always give all gears of one side the same ratio.
    /// </summary>
    private Gear[] _leftGears;
    private Gear[] _rightGears;

    private Hinge[] _lefttBrakeHinges;
    private Hinge[] _rightBrakeHinges;

    private Differential _leftDifferential;
    private Differential _rightDifferential;

    public Animator leftTrackAnim;
    public Animator rightTrackAnim;

    public float LeftTrackInput { get { return _leftGearRange; } }
    public float RightTrackInput { get { return _rightGearRange; } }
    public float NormalizedForwardsInput { get; set; }
    public float NormalizedSidewaysInput { get; set; }
    public float NormalizedThrotle { get; set; }

    /// <summary>
    /// Optional; when absent, ApplyTracks only sets the track ratios.
    /// </summary>
    private DozerWheelsSteering steeringComponent;
    private ExcavatorController _excavatorController;
    private IRabbitTurtleComponent _rabbitTurtleComponent;
    /// <summary>
    /// Must be present before Initialize, because SetBrake reads its ParkingBrake and
    /// UpdateSideways its NormalizedBrake.
    /// </summary>
    private IXEBrakes _brakes;
    public float Decelerator { get; set; }

    /// <summary>
    /// Updated after UpdateSideways in OnUpdate, so the track animations in a frame use the
    /// previous frame's normalized speed.
    /// </summary>
    private float _normalizedSpeed;
    private bool _isRabbitMode;
    private bool initialized = false;
    private bool isTurning = false;
    private bool isLowTurning = false;
    /// <summary>
    /// Steering is ignored until the sideways stick once exceeds this magnitude; _steerInitialized
    /// is not cleared by ResetDriveTrain or Initialize, so the latch holds across rebuilds.
    /// </summary>
    private const float INITIAL_DEADZONE_THRESHOLD = 0.4f;
    private bool _steerInitialized = false;

    #region Drive unit Tracks
    /// <summary>
    /// Order matters: InitArray must run before the side branches are stored, and the gearbox must
    /// be initialized before its gear joins the chain. The engine is created disabled at zero
    /// throttle.
    /// </summary>
    protected override bool Initialize()
    {
        base.Initialize();
        InitArray();

        dozerGearBox = GetComponent<DozerGearBox>();
        steeringComponent = GetComponent<DozerWheelsSteering>();
        _excavatorController = GetComponent<ExcavatorController>();
        _rabbitTurtleComponent = GetComponent<IRabbitTurtleComponent>();
        _brakes = GetComponent<IXEBrakes>();

        if (dozerGearBox)
        {
            dozerGearBox.Initialize();
        }
        else
        {
            print("DozerDriveTrain: Gearbox not found.");
        }

        #region Combustion power line

        _powerLine = new PowerLine();
        GetSimulation().add(_powerLine);

        _combustionEngine = new CombustionEngine(_engineParameters);
        _combustionEngine.setThrottle(0);
        _powerLine.add(_combustionEngine);
        _combustionEngine.setEnable(false);

        #endregion

        #region Drive Unit

        #region Assigning Physical Components

        _torqueConverter = new TorqueConverter();

        _differential = new Differential();
        // A locked differential makes both outputs turn at the same speed, so differences between
        // tracks come from the side gear ratios and the side clutches.
        _differential.setLock(true);

        _leftDifferential = new Differential();
        _leftDifferential.setLock(true);
        _rightDifferential = new Differential();
        _rightDifferential.setLock(true);

        // The side clutch sits between the centre differential and that side's differential; in
        // manual mode its engage state changes through setEngage calls from SetLeftClutch and
        // SetRightClutch.
        _leftClutch = new DryClutch();
        _leftClutch.setTorqueCapacity(1000000);
        _leftClutch.setTimeConstant(2);
        _leftClutch.setAutoLock(true);
        _leftClutch.setManualMode(true);
        _leftClutch.setLock(true);

        _rightClutch = new DryClutch();
        _rightClutch.setTorqueCapacity(1000000);
        _rightClutch.setTimeConstant(2);
        _rightClutch.setAutoLock(true);
        _rightClutch.setManualMode(true);
        _rightClutch.setLock(true);

        //Left wheels axle actuators
        var actuatorL1 = new RotationalActuator(leftWheels[0].GetInitialized<AGXUnity.Constraint>().Native.asHinge());
        var actuatorL2 = new RotationalActuator(leftWheels[1].GetInitialized<AGXUnity.Constraint>().Native.asHinge());
        var actuatorL3 = new RotationalActuator(leftWheels[2].GetInitialized<AGXUnity.Constraint>().Native.asHinge());
        var actuatorL4 = new RotationalActuator(leftWheels[3].GetInitialized<AGXUnity.Constraint>().Native.asHinge());
        var actuatorL5 = new RotationalActuator(leftWheels[4].GetInitialized<AGXUnity.Constraint>().Native.asHinge());
        var actuatorL6 = new RotationalActuator(leftWheels[5].GetInitialized<AGXUnity.Constraint>().Native.asHinge());

        //Right wheels axle actuators
        var actuatorR1 = new RotationalActuator(rightWheels[0].GetInitialized<AGXUnity.Constraint>().Native.asHinge());
        var actuatorR2 = new RotationalActuator(rightWheels[1].GetInitialized<AGXUnity.Constraint>().Native.asHinge());
        var actuatorR3 = new RotationalActuator(rightWheels[2].GetInitialized<AGXUnity.Constraint>().Native.asHinge());
        var actuatorR4 = new RotationalActuator(rightWheels[3].GetInitialized<AGXUnity.Constraint>().Native.asHinge());
        var actuatorR5 = new RotationalActuator(rightWheels[4].GetInitialized<AGXUnity.Constraint>().Native.asHinge());
        var actuatorR6 = new RotationalActuator(rightWheels[5].GetInitialized<AGXUnity.Constraint>().Native.asHinge());

        var leftShaft1 = new Shaft();
        var leftShaft2 = new Shaft();
        var leftShaft3 = new Shaft();
        var leftShaft4 = new Shaft();
        var leftShaft5 = new Shaft();
        var leftShaft6 = new Shaft();
        var leftShaft7 = new Shaft();

        #endregion

        #region Power Lines 

        // leftShaft4 carries the right side and leftShaft5 the left side, each passing through its
        // clutch to a side differential.
        _combustionEngine.connect(leftShaft1);
        leftShaft1.connect(_torqueConverter);
        _torqueConverter.connect(leftShaft2);
        leftShaft2.connect(dozerGearBox.gear);
        dozerGearBox.gear.connect(leftShaft3);
        leftShaft3.connect(_differential);
        _differential.connect(leftShaft4);
        _differential.connect(leftShaft5);
        leftShaft5.connect(_leftClutch);
        _leftClutch.connect(leftShaft6);
        leftShaft6.connect(_leftDifferential);
        leftShaft4.connect(_rightClutch);
        _rightClutch.connect(leftShaft7);
        leftShaft7.connect(_rightDifferential);

        (_leftGears[0], _lefttBrakeHinges[0]) = CreateSideDriveTrainN(_leftDifferential, actuatorL1);
        (_leftGears[1], _lefttBrakeHinges[1]) = CreateSideDriveTrainN(_leftDifferential, actuatorL2);
        (_leftGears[2], _lefttBrakeHinges[2]) = CreateSideDriveTrainN(_leftDifferential, actuatorL3);
        (_leftGears[3], _lefttBrakeHinges[3]) = CreateSideDriveTrainN(_leftDifferential, actuatorL4);
        (_leftGears[4], _lefttBrakeHinges[4]) = CreateSideDriveTrainN(_leftDifferential, actuatorL5);
        (_leftGears[5], _lefttBrakeHinges[5]) = CreateSideDriveTrainN(_leftDifferential, actuatorL6);

        (_rightGears[0], _rightBrakeHinges[0]) = CreateSideDriveTrainN(_rightDifferential, actuatorR1);
        (_rightGears[1], _rightBrakeHinges[1]) = CreateSideDriveTrainN(_rightDifferential, actuatorR2);
        (_rightGears[2], _rightBrakeHinges[2]) = CreateSideDriveTrainN(_rightDifferential, actuatorR3);
        (_rightGears[3], _rightBrakeHinges[3]) = CreateSideDriveTrainN(_rightDifferential, actuatorR4);
        (_rightGears[4], _rightBrakeHinges[4]) = CreateSideDriveTrainN(_rightDifferential, actuatorR5);
        (_rightGears[5], _rightBrakeHinges[5]) = CreateSideDriveTrainN(_rightDifferential, actuatorR6);

        #endregion

        #endregion

        //Setting components
        CalculateMass();

        // Leaves a freshly built machine held by full brake torque until input releases it.
        SetBrake(1);
        initialized = true;
        return true;
    }

    /// <summary>
    /// Switching off rebuilds the drive train, leaving a new disabled engine at zero throttle with
    /// full brake; switching on defers to the base class.
    /// </summary>
    public override void StartEngine(bool enable)
    {
        if (enable == false)
        {
            ResetDriveTrain();
            Initialize();
            return;
        }

        base.StartEngine(enable);
    }
    #endregion

    #region Unity methods

    /// <summary>
    /// The spawn hooks pair up: this one tears the drive train down only if it exists, and
    /// OnFinishSpawn rebuilds it only if it does not.
    /// </summary>
    public override void OnStartSpawn()
    {
        if (!initialized)
        {
            return;
        }

        ResetDriveTrain();
    }

    public override void OnFinishSpawn()
    {
        if (initialized)
            return;

        Initialize();
    }

    /// <summary>
    /// GetCurrentSpeed is an unsigned km/h magnitude, so the direction comes from the automatic
    /// gear; 0.1 km/h or less counts as stopped.
    /// </summary>
    public override bool IsGoingForward()
    {
        return dozerGearBox.GetAutomaticMode() == GearboxAutomaticGear.D && GetCurrentSpeed() > 0.1f;
    }

    #endregion
    #region Methods

    #region Public methods
    /// <summary>
    /// Removes the power line and all twelve brake hinges from the simulation and disposes the
    /// engine; clearing initialized tells OnFinishSpawn to rebuild.
    /// </summary>
    private void ResetDriveTrain()
    {
        GetSimulation().remove(_powerLine);
        foreach (Hinge brakeHinge in _lefttBrakeHinges) GetSimulation().remove(brakeHinge);
        foreach (Hinge brakeHinge in _rightBrakeHinges) GetSimulation().remove(brakeHinge);
        _combustionEngine.Dispose();
        initialized = false;
    }
    #endregion
    #region Private methods
    private void InitArray()
    {
        _leftGears = new Gear[6];
        _rightGears = new Gear[6];
        _lefttBrakeHinges = new Hinge[6];
        _rightBrakeHinges = new Hinge[6];
    }
    #region Anim Track Setup
    /// <summary>
    /// The animator "Speed" parameter is ratio times mod, so its sign follows the track direction.
    /// </summary>
    void SetLeftTrackAnimValue(float gearRange, float mod)
    {
        float animValue = gearRange * mod;
        leftTrackAnim.SetFloat("Speed", animValue);
    }

    void SetRightTrackAnimValue(float gearRange, float mod)
    {
        float animValue = gearRange * mod;
        rightTrackAnim.SetFloat("Speed", animValue);
    }
    #endregion
    #region Brakes
    /// <summary>
    /// Examples with defaults: a value of 0.3 stays below the 0.5 threshold, giving 0.3 × 40000 =
    /// 12000. A value of 0.5 or more, or any value with the parking brake on, gives 4 × 250000 =
    /// 1000000. A value of 0 with no parking brake disables the brake motors. The same torque goes
    /// to every wheel hinge on both sides.
    /// </summary>
    public override void SetBrake(float value)
    {
        brakeValue = value;

        bool brakePedal = brakeValue >= brakeThreshold;
        bool isParkingBrakeEnabled = _brakes.ParkingBrake;
        bool enableBrakes = brakeValue > 0f | isParkingBrakeEnabled;

        float maxBrakeValue = (isParkingBrakeEnabled || brakePedal) ? maxBrakeForce : brakeValue;
        float brakeStrenghtReference = maxBrakeValue < brakeThreshold ? brakeMinStrength : brakeMaxStrength;
        float brakeTorque = maxBrakeValue * brakeStrenghtReference;

        ApplyBrakeToHinges(_lefttBrakeHinges, enableBrakes, brakeTorque);
        ApplyBrakeToHinges(_rightBrakeHinges, enableBrakes, brakeTorque);
    }

    private void ApplyBrakeToHinges(Hinge[] hinges, bool enable, float torque)
    {
        foreach (var hinge in hinges)
        {
            // The motor targets zero speed and may push back in either direction with up to the
            // given torque, which is what makes the hinge act as a brake.
            var controller = hinge.getMotor1D();
            controller.setEnable(enable);
            controller.setSpeed(0);
            controller.setForceRange(new agx.RangeReal(-torque, torque));
        }
    }
    #endregion
    #region Movement
    protected override void CalculateCustomRPM()
    {
        // Throttle 0 to 1 maps to notches 0 to 6, so 0.5 gives notch 3 and 1400 RPM; a rounded
        // notch outside 0 to 6 throws IndexOutOfRangeException.
        int normalizedThrottlePosition = Mathf.RoundToInt(NormalizedThrotle * 6);
        desiredRPM = IsEngineStarted() ? rpmByThrottlePosition[normalizedThrottlePosition] : 0f;
        // Eases customRPM toward the target each frame; with the engine off the target is 0.
        customRPM = Mathf.Lerp(customRPM, desiredRPM, Time.deltaTime / rpmAnimModifier);
    }

    public override float GetCurrentSpeed()
    {
        // Multiplying m/s by 3.6 gives km/h, rounded to one decimal: 2.47 m/s gives 8.892, then
        // 88.92 rounds to 89, which becomes 8.9.
        return Mathf.Round(GetSpeedMeterPerSecond() * 3.6f * 10f) / 10f;
    }

    public float GetSpeedMeterPerSecond()
    {
        // Full velocity magnitude of the chassis body, so it has no sign and includes vertical
        // motion.
        return _bodyRigidbody.LinearVelocity.magnitude;
    }

    public void SetTracksDirectionAndClutch(float leftValue, float rightValue)
    {

    }


    private void SetClutch(float leftValue, float rightValue)
    {
        _leftClutchBool = leftValue > 0.01f || leftValue < -0.01f;
        _rightClutchBool = rightValue > 0.01f || rightValue < -0.01f;

        _leftClutch.setEngage(_leftClutchBool);
        _rightClutch.setEngage(_rightClutchBool);
    }

    (Gear, DryClutch, Hinge) CreateSideDriveTrain(Differential differential, RotationalActuator actuator)
    {
        var driveTrainShaft = new Shaft();
        var rotatationShaft = new Shaft();
        var gearShaft = new Shaft();

        var gear = new Gear();
        gear.setGearRatio(1);

        var clutch = new DryClutch();
        clutch.setTorqueCapacity(1000000);
        clutch.setTimeConstant(2);
        clutch.setAutoLock(true);
        clutch.setManualMode(true);
        clutch.setLock(true);

        differential.connect(driveTrainShaft);
        driveTrainShaft.connect(clutch);
        clutch.connect(gearShaft);
        gearShaft.connect(gear);
        gear.connect(rotatationShaft);
        rotatationShaft.connect(actuator);

        var frame = new agx.Frame();
        var body = rotatationShaft.getRotationalDimension().getOrReserveBody();
        frame.setLocalRotate(new Quat(Vec3.Z_AXIS(), rotatationShaft.getRotationalDimension().getWorldDirection()));
        var hinge = new Hinge(body, frame);
        GetSimulation().add(hinge);

        return (gear, clutch, hinge);
    }

    (Gear, Hinge) CreateSideDriveTrainN(Differential differential, RotationalActuator actuator)
    {
        // Builds one wheel branch: the differential drives a gear at ratio 1, which turns the
        // shaft bound to the wheel's actuator.
        var driveTrainShaft = new Shaft();
        var rotatationShaft = new Shaft();

        var gear = new Gear();
        gear.setGearRatio(1);

        differential.connect(driveTrainShaft);
        driveTrainShaft.connect(gear);
        gear.connect(rotatationShaft);
        rotatationShaft.connect(actuator);

        var frame = new agx.Frame();
        // The brake hinge anchors the shaft's reserved rotational body, rotated so that the
        // hinge's Z axis lines up with the shaft's world direction.
        var body = rotatationShaft.getRotationalDimension().getOrReserveBody();
        frame.setLocalRotate(new Quat(Vec3.Z_AXIS(), rotatationShaft.getRotationalDimension().getWorldDirection()));
        var hinge = new Hinge(body, frame);
        GetSimulation().add(hinge);

        return (gear, hinge);
    }
    #endregion

    #region Update methods
    /// <summary>
    /// When the machine is not working, both tracks get ratio 0 with their clutches released, and
    /// the brake is fully applied every frame.
    /// </summary>
    public override void OnUpdate()
    {
        if (IsWorking())
        {
            UpdateSideways();
            SetThrottle();
            _normalizedSpeed = GetNormalizedSpeed();

        }
        else
        {
            SetGearDirectionTracks(0, 0);
            SetBrake(1);
        }
    }

    /// <summary>
    /// The serialized bool mirrors the clutch engage state for the inspector.
    /// </summary>
    private void SetLeftClutch(bool enabler)
    {
        _leftClutchBool = enabler;
        _leftClutch.setEngage(enabler);
    }

    private void SetRightClutch(bool enabler)
    {
        _rightClutchBool = enabler;
        _rightClutch.setEngage(enabler);
    }

    private void SetGearDirection(float gearRange)
    {
        _rightGearRange = gearRange;
        _leftGearRange = gearRange;

        _leftGear.setGearRatio(gearRange);
        _rightGear.setGearRatio(gearRange);
    }

    private void UpdateSideways()
    {
        int steerDirection = 0;
        float leftTrackRange = 0f;
        float rightTrackRange = 0f;
        isLowTurning = false;



        // Until the stick first passes the deadzone, steerDirection stays 0 and the tracks run
        // straight.
        if (!_steerInitialized)
        {
            if (Mathf.Abs(NormalizedSidewaysInput) > INITIAL_DEADZONE_THRESHOLD)
                _steerInitialized = true;
        }
        else
        {
            steerDirection = GetSteeringDirection(NormalizedSidewaysInput);
            isTurning = steerDirection != 0;
        }

        // Pedal braking is applied first; the neutral branch below then overrides it with full
        // brake.
        SetBrake(_brakes.NormalizedBrake);

        // Determinar la dirección del engranaje (avance o retroceso)
        int forwardDirection = 0;
        // Lever F gives a ratio sign of +1 and R gives -1. N or any other value stops both tracks,
        // clears turning and brakes fully, skipping the steering logic.
        switch (dozerGearBox.leverGear)
        {
            case XEGearBox.LeverGears.F: forwardDirection = 1; break;
            case XEGearBox.LeverGears.R: forwardDirection = -1; break;
            case XEGearBox.LeverGears.N:
            default:
                ApplyTracks(0f, 0f);  // Neutral: no front
                isTurning = false;  // Neutral: no turning
                SetBrake(1f);       // Neutral: applying brake
                return;
        }

        // Si está girando, ajustar las huellas izquierda/derecha según el sentido
        if (steerDirection != 0)
        {
            float steerMagnitude = Mathf.Abs(NormalizedSidewaysInput);
            // A stick magnitude up to maxTurnThreshold steers by giving the tracks different
            // ratios; above it the tracks counter-rotate.
            isLowTurning = steerMagnitude <= maxTurnThreshold;

            float turnSign = Mathf.Sign(steerDirection); // 1 (right) or -1 (left)

            // This is the case for the low turning, where the tracks are moved at different gear ratios
            if (isLowTurning)
            {
                // Example with defaults, in F with the stick at 0.3 to the right: lowRatio is 0.5,
                // the left track gets Lerp(1, 0.8, 0.5) = 0.9 and the right gets Lerp(1, 2.5, 0.5)
                // = 1.75. Turning left swaps them, and R negates both.
                float lowRatio = Mathf.Clamp01(steerMagnitude / maxTurnThreshold);
                float highThrust = Mathf.Lerp(1f, steeringStrongGearRange, lowRatio) * forwardDirection;
                float lowThrust = Mathf.Lerp(1f, steeringWeakGearRange, lowRatio) * forwardDirection;

                leftTrackRange = (turnSign > 0) ? highThrust : lowThrust;
                rightTrackRange = (turnSign > 0) ? lowThrust : highThrust;
            }

            // This is the case for the spinning, where the tracks are moved in opposite directions
            else
            {
                // The targets are 3.9 times the lever sign: turning right in F aims the left track
                // at +3.9 and the right at -3.9.
                float spin = counterRotationTurnGearRange * forwardDirection;

                float leftCounterRotation = -counterRotationTurnGearRange * forwardDirection;

                //If turn right (turnSign = 1) -> left positive, right negative
                //If turn left (turnSign = -1) -> left negative, right positive
                leftTrackRange = Mathf.Lerp(_leftGearRange, turnSign > 0 ? spin : leftCounterRotation, counterRotationLerpSpeed * Time.deltaTime);
                // Both sides ease from their current ratio with t = 50 × deltaTime, which
                // Mathf.Lerp clamps to 1. At 60 fps t is about 0.83, so a ratio of 1 heading to
                // 3.9 becomes about 3.42; at 50 fps or slower it jumps straight to the target.
                rightTrackRange = Mathf.Lerp(_rightGearRange, turnSign > 0 ? leftCounterRotation : spin, counterRotationLerpSpeed * Time.deltaTime);
            }
        }
        else
        {
            // For straight travel both tracks get the lever sign, 1 or -1.
            leftTrackRange = rightTrackRange = forwardDirection;
        }

        ApplyTracks(leftTrackRange, rightTrackRange);
    }

    /// <summary>
    /// Wheel steering gets the raw sideways input rather than the latched steerDirection, along
    /// with the low-turn flag computed this frame.
    /// </summary>
    private void ApplyTracks(float left, float right)
    {
        SetGearDirectionTracks(left, right);

        // Optional wheel steering
        if (steeringComponent != null)
        {
            steeringComponent.SelectSteerDirection(NormalizedSidewaysInput, isLowTurning);
        }
    }

    private int GetSteeringDirection(float value) => value > 0f ? 1 : (value < 0f ? -1 : 0);

    /// <summary>
    /// A side's gears are rewritten only when its ratio changes, and that side's clutch is released
    /// first. Afterwards the clutch ends engaged exactly when the requested ratio is nonzero.
    /// Because the comparison is an exact float match, an easing spin ratio rewrites the gears
    /// every frame until it settles.
    /// </summary>
    private void SetGearDirectionTracks(float leftGearRange, float rightGearRange)
    {
        if (_leftGearRange != leftGearRange)
        {
            SetLeftClutch(false);
            _leftGearRange = leftGearRange;
            SetGearValueLeft(_leftGearRange);
        }

        if (_rightGearRange != rightGearRange)
        {
            SetRightClutch(false);
            _rightGearRange = rightGearRange;
            SetGearValueRight(_rightGearRange);
        }

        // Runs after the fields are stored, because the animations read _leftGearRange and
        // _rightGearRange.
        UpdateTrackAnimations();

        SetLeftClutch(leftGearRange != 0);
        SetRightClutch(rightGearRange != 0);
    }

    private void UpdateTrackAnimations()
    {
        // In a gentle turn each animator is driven by the opposite side's ratio.
        if (isTurning && isLowTurning)
        {
            SetLeftTrackAnimValue(_rightGearRange, _normalizedSpeed * animationMod);
            SetRightTrackAnimValue(_leftGearRange, _normalizedSpeed * animationMod);
            return;
        }

        float finalAnimationMod;

        //Calculate mod by tracks movement mode, '' or full spin
        if (isTurning)
        {
            // Normalizing and then taking the magnitude gives 1 while the body rotates and 0 for a
            // zero vector, so the spin animation depends only on throttle. At throttle 0.5 the mod
            // is Lerp(0.05, 0.2, 0.5) = 0.125, and a 3.9 ratio animates at about 0.49.
            Vector3 angularVelocity = _bodyRigidbody.AngularVelocity;
            angularVelocity = angularVelocity.normalized;
            finalAnimationMod = angularVelocity.magnitude * Mathf.Lerp(animationTurningModLow, animationTurningModMax, NormalizedThrotle);
        }
        else
        {
            finalAnimationMod = _normalizedSpeed * animationMod;
        }

        SetLeftTrackAnimValue(_leftGearRange, finalAnimationMod);
        SetRightTrackAnimValue(_rightGearRange, finalAnimationMod);
    }

    private void SetThrottle()
    {
        // Only full throttle passes through unchanged; anything less is scaled by throttleMod, so
        // with the default 0.2, 0.5 becomes 0.1 and 0.99 becomes 0.198.
        float finalThrottle = NormalizedThrotle == 1f ? NormalizedThrotle : NormalizedThrotle * throttleMod;
        _combustionEngine.setThrottle(finalThrottle);
    }

    private void SetGearValueLeft(float value)
    {
        foreach (Gear gear in _leftGears)
        {
            gear.setGearRatio(value);
        }
    }

    private void SetGearValueRight(float value)
    {
        foreach (Gear gear in _rightGears)
        {
            gear.setGearRatio(value);
        }
    }
    #endregion

    #endregion

    #endregion




}
