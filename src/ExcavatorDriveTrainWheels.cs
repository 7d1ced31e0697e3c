/*
 * Simulates a wheeled excavator drive on an AGX power line. Initialize builds the chain: engine,
 * torque converter, gearbox gear, locked central differential, two clutches, then two side
 * differentials, each driving nine wheel hinges through a per-wheel gear and brake hinge. Track
 * inputs enter through SetTracksDirectionAndClutch or SetGearDirectionTracks, which snap them and
 * write them as the wheel gear ratios. The same calls engage the clutches, apply or release the
 * brakes, set the throttle and pass the pair to the steering component. StartEngine adds or
 * removes the engine and rebuilds or tears down the main shafts.
 */
using System;
using Tracked_Excavator.Utilities;
using agx;
using agxModel;
using agxPowerLine;
using agxDriveTrain;
using AGXUnity;
using agxSDK;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel;
using ExcavatorControllerEvents = VehicleDynamics.AGX.ExcavatorControllerEvents;
using Assembly = agxSDK.Assembly;
using Component = UnityEngine.Component;
using Constraint = AGXUnity.Constraint;
using Gear = agxDriveTrain.Gear;
using Math = System.Math;
using Rigidbody = AGXUnity.RigidBody;
using RangeReal = agx.RangeReal;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Needs an ExcavatorGearBox on the same GameObject for the gear stage, RPM and throttle mapping;
/// an ExcavatorWheelsSteering there is optional.
/// </summary>
public class ExcavatorDriveTrainWheels : DriveTrainController, ITracksAGX
{
    /// <summary>
    /// Supplies the AGX gear between torque converter and central differential, plus the gear ratio
    /// range, gear wheel value and turtle mode flag read by the throttle and RPM code.
    /// </summary>
    private VehicleDynamics.ExcavatorGearBox excavatorGearBox;

    [SerializeField] private Constraint _leftSprocket;
    [SerializeField] private Constraint _rightSprocket;
    private Hinge _leftHinge;
    private Hinge _rightHinge;

    private TorqueConverter _torqueConverter;
    private DryClutch _rightClutch;
    private Gear _rightGear;
    private DryClutch _leftClutch;
    private Gear _leftGear;
    private Differential _differential;
  

    [SerializeField]
    private bool _enableEngine;

    private Hinge _leftBrakeHinge;
    private Hinge _rightBrakeHinge;

    [SerializeField] private bool brake;
    /// <summary>
    /// Holds the last value passed to the one-argument SetBrake; the per-side overload does not
    /// update it.
    /// </summary>
    [SerializeField, Range(0, 1)] private float brakeValue;
    /// <summary>
    /// Mirror the clutch engagement last commanded, so it can be watched in the inspector.
    /// </summary>
    [SerializeField] private bool _rightClutchBool, _leftClutchBool;
  
    /// <summary>
    /// From -1 to 1
    /// </summary>
    [Range(-1, 1), SerializeField]
    private float _rightGearRange;

    /// <summary>
    /// -1 to 1
    /// </summary>
    [Range(-1, 1), SerializeField] private float _leftGearRange;

    /// <summary>
    /// Tandem chassis
    /// </summary>
    [SerializeField] private Rigidbody _bodyRigidbody;

    #region ForCustomRPMs

    /// <summary>
    /// Overwritten in Initialize with the midpoint of _minRPM and _maxRPM (800 and 2000 give 1400);
    /// it splits the RPM range between turtle and normal mode.
    /// </summary>
    [SerializeField]
    float _middleRpms;

    /// <summary>
    /// Output range for the throttle that SetTracksThrottle computes while a track is driven.
    /// </summary>
    [Range(0, 1)] public float minThrottleReference, maxThrottleReference;

    #endregion ForCustomRPMs

    /// <summary>
    /// Wheel hinge constraints per side; Initialize reads indexes 0 to 8, so each array needs at
    /// least nine entries.
    /// </summary>
    [SerializeField] private Constraint[] leftWheels;
    [SerializeField] private Constraint[] rightWheels;

    /// <summary>
    /// One gear per wheel whose ratio is set to the track input, so its sign sets that wheel's
    /// turning direction.
    /// </summary>
    private Gear[] _leftGears;
    private Gear[] _rightGears;

    /// <summary>
    /// One brake hinge per wheel; SetBrake uses their motors, held at speed 0, as brakes.
    /// </summary>
    private Hinge[] _lefttBrakeHinges;
    private Hinge[] _rightBrakeHinges;
    private Differential _leftDifferential, _rightDifferential;

    public Animator leftTrackAnim, rightTrackAnim;

    [SerializeField] private float gearRatioValue = 100;

    /// <summary>
    /// Returns the stored snapped input, so it reads -1, 0, 1 or an in-between value under 0.5 in
    /// size.
    /// </summary>
    public float LeftTrackInput => _leftGearRange;

    public float RightTrackInput => _rightGearRange;

    private ExcavatorWheelsSteering steeringComponent;

    public float NormalizedForwardsInput { get; set; }
    public float NormalizedSidewaysInput { get; set; }

    private ExcavatorController _excavatorController;

    private bool initialized;

    public override void InjectDependencies(IContainer container)
    {
        base.InjectDependencies(container);
        // Used only to check the hydraulic lock before track input is applied.
        _excavatorController = container.GetVehicleComponent<ExcavatorController>();
       
    }

    /// <summary>
    /// The order matters: arrays and gearbox must exist before the shafts and wheel branches are
    /// built, and the brake hinges must exist before SetBrake walks them.
    /// </summary>
    protected override bool Initialize()
    {
        base.Initialize();
        // Must run before the per-wheel tuple assignments below, which write into these arrays.
        InitArray();
        _middleRpms = _minRPM + (_maxRPM - _minRPM) * .5f;
        

        excavatorGearBox = GetComponent<VehicleDynamics.ExcavatorGearBox>();
        steeringComponent = GetComponent<ExcavatorWheelsSteering>();

        if (excavatorGearBox)
        {
            // ConnectShafts reads excavatorGearBox.AGXgear, so the gearbox is initialized before
            // the shafts are built.
            excavatorGearBox.Initialize();
           
        }
        else
        {
            print("ExcavatorDriveTrain: Gearbox not found.");
        }

        _powerLine = new PowerLine();
        GetSimulation().add(_powerLine);

        _combustionEngine = new CombustionEngine(_engineParameters);
        // Zero throttle keeps the engine idling until a track input raises it.
        _combustionEngine.setThrottle(0);
        _powerLine.add(_combustionEngine);

        _torqueConverter = new TorqueConverter();

        _differential = new Differential();
        // Locked differentials give all their outputs one speed, so both clutches, and all wheels
        // on a side, turn together.
        _differential.setLock(true);

        _leftDifferential = new Differential();
        _leftDifferential.setLock(true);

        _rightDifferential = new Differential();
        _rightDifferential.setLock(true);

        _leftClutch = new DryClutch();
        // Same settings on both clutches: high torque capacity, a 2.0 time constant, auto-lock and
        // manual mode, starting locked.
        _leftClutch.setTorqueCapacity(1000000);
        _leftClutch.setTimeConstant(2.0);
        _leftClutch.setAutoLock(true);
        _leftClutch.setManualMode(true);
        _leftClutch.setLock(true);

        _rightClutch = new DryClutch();
        _rightClutch.setTorqueCapacity(1000000);
        _rightClutch.setTimeConstant(2.0);
        _rightClutch.setAutoLock(true);
        _rightClutch.setManualMode(true);
        _rightClutch.setLock(true);

        // Each wheel's native hinge is wrapped as a power-line actuator, so the side differential
        // branches can drive it as a shaft.
        RotationalActuator integratedNodeL1 = new RotationalActuator(leftWheels[0].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeL2 = new RotationalActuator(leftWheels[1].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeL3 = new RotationalActuator(leftWheels[2].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeL4 = new RotationalActuator(leftWheels[3].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeL5 = new RotationalActuator(leftWheels[4].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeL6 = new RotationalActuator(leftWheels[5].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeL7 = new RotationalActuator(leftWheels[6].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeL8 = new RotationalActuator(leftWheels[7].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeL9 = new RotationalActuator(leftWheels[8].GetInitialized<Constraint>().Native.asHinge());

        RotationalActuator integratedNodeR1 = new RotationalActuator(rightWheels[0].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeR2 = new RotationalActuator(rightWheels[1].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeR3 = new RotationalActuator(rightWheels[2].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeR4 = new RotationalActuator(rightWheels[3].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeR5 = new RotationalActuator(rightWheels[4].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeR6 = new RotationalActuator(rightWheels[5].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeR7 = new RotationalActuator(rightWheels[6].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeR8 = new RotationalActuator(rightWheels[7].GetInitialized<Constraint>().Native.asHinge());
        RotationalActuator integratedNodeR9 = new RotationalActuator(rightWheels[8].GetInitialized<Constraint>().Native.asHinge());

        // Conexión de ejes entre componentes
        ConnectShafts();

        #region rotationalActuatorConnection

        (_leftGears[0], _lefttBrakeHinges[0]) = CreateSideDriveTrainN(_leftDifferential, integratedNodeL1);
        (_leftGears[1], _lefttBrakeHinges[1]) = CreateSideDriveTrainN(_leftDifferential, integratedNodeL2);
        (_leftGears[2], _lefttBrakeHinges[2]) = CreateSideDriveTrainN(_leftDifferential, integratedNodeL3);
        (_leftGears[3], _lefttBrakeHinges[3]) = CreateSideDriveTrainN(_leftDifferential, integratedNodeL4);
        (_leftGears[4], _lefttBrakeHinges[4]) = CreateSideDriveTrainN(_leftDifferential, integratedNodeL5);
        (_leftGears[5], _lefttBrakeHinges[5]) = CreateSideDriveTrainN(_leftDifferential, integratedNodeL6);
        (_leftGears[6], _lefttBrakeHinges[6]) = CreateSideDriveTrainN(_leftDifferential, integratedNodeL7);
        (_leftGears[7], _lefttBrakeHinges[7]) = CreateSideDriveTrainN(_leftDifferential, integratedNodeL8);
        (_leftGears[8], _lefttBrakeHinges[8]) = CreateSideDriveTrainN(_leftDifferential, integratedNodeL9);

        (_rightGears[0], _rightBrakeHinges[0]) = CreateSideDriveTrainN(_rightDifferential, integratedNodeR1);
        (_rightGears[1], _rightBrakeHinges[1]) = CreateSideDriveTrainN(_rightDifferential, integratedNodeR2);
        (_rightGears[2], _rightBrakeHinges[2]) = CreateSideDriveTrainN(_rightDifferential, integratedNodeR3);
        (_rightGears[3], _rightBrakeHinges[3]) = CreateSideDriveTrainN(_rightDifferential, integratedNodeR4);
        (_rightGears[4], _rightBrakeHinges[4]) = CreateSideDriveTrainN(_rightDifferential, integratedNodeR5);
        (_rightGears[5], _rightBrakeHinges[5]) = CreateSideDriveTrainN(_rightDifferential, integratedNodeR6);
        (_rightGears[6], _rightBrakeHinges[6]) = CreateSideDriveTrainN(_rightDifferential, integratedNodeR7);
        (_rightGears[7], _rightBrakeHinges[7]) = CreateSideDriveTrainN(_rightDifferential, integratedNodeR8);
        (_rightGears[8], _rightBrakeHinges[8]) = CreateSideDriveTrainN(_rightDifferential, integratedNodeR9);

        // All brake hinges now exist, so full braking (force range ±1.05e6) holds the machine
        // still from the start.
        CalculateMass();
        SetBrake(1);
       
        #endregion rotationalActuatorConnection

        // The engine was added to the power line above, so StartEngine(true) will not add it a
        // second time.
        _engineConnected = true;
        initialized = true;

        return true;
    }


    /// <summary>
    /// Created by ConnectShafts and nulled by DisconnectShafts, so these are null while the engine
    /// is switched off.
    /// </summary>
    private Shaft engineTorqueConverterShaft ; // Motor -> Torque Converter
    private Shaft torqueConverterGearShaft ; // Torque Converter -> Gear
    private Shaft centralGearDifferentialShaft ; // Gear -> Differential Central
    private Shaft differentialRightClutch ; // Differential Central -> Embrague Derecho
    private Shaft differentialLeftClutch ; // Differential Central -> Embrague Izquierdo
    private Shaft leftClutchLeftDifferential ; // Embrague Izquierdo -> Differential Izquierdo
    private Shaft rightClutchRightDifferential ; // Embrague Derecho -> Differential Derecho


    /// <summary>
    /// Detaches the engine first, then clears every link on each main shaft and drops the
    /// references; ConnectShafts must run again before the engine can drive the tracks.
    /// </summary>
    private void DisconnectShafts()
    {
        _combustionEngine.disconnect(engineTorqueConverterShaft);
        engineTorqueConverterShaft.disconnectAll();
        torqueConverterGearShaft.disconnectAll();
        centralGearDifferentialShaft.disconnectAll();
        differentialRightClutch.disconnectAll();
        differentialLeftClutch.disconnectAll();
        leftClutchLeftDifferential.disconnectAll();
        rightClutchRightDifferential.disconnectAll();

        engineTorqueConverterShaft = null;
        torqueConverterGearShaft = null;
        centralGearDifferentialShaft = null;
        differentialRightClutch = null;
        differentialLeftClutch = null;
        leftClutchLeftDifferential = null;
        rightClutchRightDifferential = null;
    }

    /// <summary>
    /// Each call creates fresh shafts, so the chain can be rebuilt after DisconnectShafts. The
    /// torque converter, clutches and differentials must already exist, as Initialize ensures.
    /// </summary>
    private void ConnectShafts()
    {
        engineTorqueConverterShaft = new Shaft(); // Motor -> Torque Converter
        torqueConverterGearShaft = new Shaft(); // Torque Converter -> Gear
        centralGearDifferentialShaft = new Shaft(); // Gear -> Differential Central
        differentialRightClutch = new Shaft(); // Differential Central -> Embrague Derecho
        differentialLeftClutch = new Shaft(); // Differential Central -> Embrague Izquierdo
        leftClutchLeftDifferential = new Shaft(); // Embrague Izquierdo -> Differential Izquierdo
        rightClutchRightDifferential = new Shaft(); // Embrague Derecho -> Differential Derecho

        _combustionEngine.connect(engineTorqueConverterShaft);
        engineTorqueConverterShaft.connect(_torqueConverter);
        _torqueConverter.connect(torqueConverterGearShaft);
        torqueConverterGearShaft.connect(excavatorGearBox.AGXgear);
        excavatorGearBox.AGXgear.connect(centralGearDifferentialShaft);
        centralGearDifferentialShaft.connect(_differential);
        // The central differential splits into two branches, one per side clutch.
        _differential.connect(differentialRightClutch);
        _differential.connect(differentialLeftClutch);
        differentialLeftClutch.connect(_leftClutch);
        _leftClutch.connect(leftClutchLeftDifferential);
        leftClutchLeftDifferential.connect(_leftDifferential);
        differentialRightClutch.connect(_rightClutch);
        _rightClutch.connect(rightClutchRightDifferential);
        rightClutchRightDifferential.connect(_rightDifferential);
    }

    /// <summary>
    /// Tracks whether the engine is currently in the power line; it keeps StartEngine from adding
    /// or removing it twice.
    /// </summary>
    private bool _engineConnected;


    /// <summary>
    /// Returns without effect before Initialize has built the engine and power line.
    /// </summary>
    public override void StartEngine(bool enable)
    {
        // Verificar si el motor existe antes de intentar acceder a él
        if (_combustionEngine == null || _powerLine == null)
            return;

        // Si queremos encender el motor
        if (enable)
        {
            // AGX errors are logged and swallowed, leaving _engineConnected as last set.
            try
            {
                // Solo reconectamos los componentes relacionados con el motor
                if (!_engineConnected)
                {
                    // Reconectamos el motor al powerline
                    _powerLine.add(_combustionEngine);

                    // Reconectamos los shafts del motor a los componentes de la cadena cinemática
                    ConnectShafts();

                    _engineConnected = true;
                }

                // Activamos el motor
                _combustionEngine.setEnable(true);
                // Starting at zero throttle leaves the engine idling until SetTracksThrottle
                // raises it.
                _combustionEngine.setThrottle(0);
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("Error al encender el motor: " + ex.Message);
            }
        }
        else if (!enable)
        {
            // Apagar el motor
            try
            {
                // Solo desconectamos el motor del powerline
                if (_engineConnected)
                {
                    // The engine is removed from the power line before being disabled and before
                    // its shafts are torn down.
                    _powerLine.remove(_combustionEngine);
                    _engineConnected = false;
                }

                // Desactivamos el motor
                _combustionEngine.setEnable(false);

                // Runs whether or not the engine was connected, so the shaft fields end up null.
                DisconnectShafts();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError("Error al apagar el motor: " + ex.Message);
            }
        }
    }


    private void InitArray()
    {
        // Nine slots per side match the nine wheel hinges read in Initialize.
        _leftGears = new Gear[9];
        _rightGears = new Gear[9];
        _lefttBrakeHinges = new Hinge[9];
        _rightBrakeHinges = new Hinge[9];
    }

    private void SetLeftTrackAnimValue(float speed)
    {
        // The animator's "Speed" float gets the snapped track input, from -1 to 1.
        leftTrackAnim.SetFloat("Speed", speed);
    }

    private void SetRightTrackAnimValue(float speed)
    {
        rightTrackAnim.SetFloat("Speed", speed);
    }

    /// <summary>
    /// Scales a 0 to 1 brake value into a symmetric motor force range on every brake hinge: 1 gives
    /// ±1.05e6 and 0.5 gives ±525000. At 0 the motors are disabled and the wheels roll free.
    /// </summary>
    public override void SetBrake(float value)
    {
        brakeValue = value;

        float unlockForce = value * 1.05e6f;

        // Aplicar la fuerza a los frenos izquierdos y derecho
        foreach (var brake in _lefttBrakeHinges)
        {
            brake.getMotor1D().setEnable(value > 0);
            // Target speed 0 makes the motor resist any wheel rotation, up to the force range set
            // next.
            brake.getMotor1D().setSpeed(0);
            brake.getMotor1D().setForceRange(new RangeReal(-unlockForce, unlockForce));
        }


        foreach (var brake in _rightBrakeHinges)
        {
            brake.getMotor1D().setEnable(value > 0);
            brake.getMotor1D().setSpeed(0);
            brake.getMotor1D().setForceRange(new RangeReal(-unlockForce, unlockForce));
        }
    }

    /// <summary>
    /// Per-side version of SetBrake with the same scaling; it does not update brakeValue.
    /// </summary>
    public void SetBrake(float left, float right)
    {
        float unlockForceL = left * 1.05e6f;
        float unlockForceR = right * 1.05e6f;

        // Aplicar la fuerza a los frenos izquierdos y derecho
        foreach (var brake in _lefttBrakeHinges)
        {
            brake.getMotor1D().setEnable(left > 0);
            brake.getMotor1D().setSpeed(0);
            brake.getMotor1D().setForceRange(new RangeReal(-unlockForceL, unlockForceL));
        }
        foreach (var brake in _rightBrakeHinges)
        {
            brake.getMotor1D().setEnable(right > 0);
            brake.getMotor1D().setSpeed(0);
            brake.getMotor1D().setForceRange(new RangeReal(-unlockForceR, unlockForceR));
        }
    }

    /// <summary>
    /// The gearbox wheel value (0 to 1) picks a target RPM within the lower half of the range in
    /// turtle mode and the upper half otherwise; it is 0 when the engine is off.
    /// </summary>
    protected override void CalculateCustomRPM()
        {
            if (excavatorGearBox.IsTurtleModeActive())
            {
                desiredRPM = IsEngineStarted() ? MathUtils.Scale(excavatorGearBox.gearWheelValue, 0, 1, _minRPM, _middleRpms) : 0;
            }
            else
            {
                desiredRPM = IsEngineStarted() ? MathUtils.Scale(excavatorGearBox.gearWheelValue, 0, 1, _middleRpms, _maxRPM) : 0;
            }


            // Eases toward the target instead of jumping: with deltaTime 0.02 and rpmAnimModifier
            // 0.5, each frame closes 4% of the remaining gap.
            customRPM = Mathf.Lerp(customRPM, desiredRPM, Time.deltaTime / rpmAnimModifier);
        }

        public override float GetCurrentSpeed()
        {
            // Converts m/s to km/h and rounds to one decimal, so 2.345 m/s becomes 8.442 and then
            // 8.4.
            return Mathf.Round(GetSpeedMeterPerSecond() * 3.6f * 10f) / 10f;
        }

        public float GetSpeedMeterPerSecond()
        {
            // Magnitude of the full chassis velocity, so it has no sign for reverse and includes
            // vertical motion.
            return _bodyRigidbody.LinearVelocity.magnitude;
        }
        
        /// <summary>
        /// Entry point for track input. Inputs pass through only while the engine runs and the
        /// hydraulics are unlocked; otherwise both sides get zero.
        /// </summary>
        public void SetTracksDirectionAndClutch(float leftValue, float rightValue)
        {
            if (IsEngineStarted() == true && _excavatorController.IsHydraulicLocked() == false)
            {
                SetGearDirectionTracks(leftValue, rightValue);
                // Runs after SetGearDirectionTracks and overrides its clutch engagement with a
                // ±0.01 dead band on the raw inputs.
                SetClutch(leftValue, rightValue);
            }
            else
            {
                // Zero on both sides applies full brakes, disengages both clutches and drops the
                // throttle to 0.
                SetGearDirectionTracks(0, 0);
                SetClutch(0, 0);
            }
        }

        private void SetClutch(float leftValue, float rightValue)
        {
            // Inputs within ±0.01 count as no input, so 0.005 leaves the clutch disengaged while
            // 0.02 engages it.
            _leftClutchBool = leftValue > 0.01f || leftValue < -0.01f;
            _rightClutchBool = rightValue > 0.01f || rightValue < -0.01f;
            _leftClutch.setEngage(_leftClutchBool);
            _rightClutch.setEngage(_rightClutchBool);
        }
        /// <summary>
        /// Builds the same per-wheel branch as CreateSideDriveTrainN, with a locked manual dry
        /// clutch between the differential and the gear, and returns that clutch too.
        /// </summary>
        private (Gear gear, DryClutch clutch, Hinge brakeHinge) CreateSideDriveTrain(Differential differential, RotationalActuator actuator)
        {
            // Init the shafts and couplings
            var shaft0 = new Shaft();
            var shaft1 = new Shaft();
            var shaft2 = new Shaft();

            // Init a gear element and set the gear ratio
            var gear = new Gear();
            gear.setGearRatio(1);

            // Init clutch and set properties
            var clutch = new DryClutch();
            clutch.setTorqueCapacity(1000000);
            clutch.setTimeConstant(2.0);
            clutch.setAutoLock(true);
            clutch.setManualMode(true);
            clutch.setLock(true);

            // Connexion between the elements
            differential.connect(shaft0);
            shaft0.connect(clutch);
            clutch.connect(shaft2);
            shaft2.connect(gear);
            gear.connect(shaft1);
            shaft1.connect(actuator);

            // Init the 1 dof constraint and create constraint between ground and rotational unit
            var restFrame = new Frame();
            // A rotational dimension has no rigid body of its own, so one is fetched or reserved
            // for the hinge to act on.
            var constraintPlaceholderBody = shaft1.getRotationalDimension().getOrReserveBody();
            restFrame.setLocalRotate(new Quat(Vec3.Z_AXIS(), shaft1.getRotationalDimension().getWorldDirection()));
            var brakeHinge = new Hinge(constraintPlaceholderBody, restFrame);
            GetSimulation().add(brakeHinge);

            return (gear, clutch, brakeHinge);
        }
        
        /// <summary>
        /// Connects one wheel actuator to a side differential through a gear of ratio 1, and adds a
        /// brake hinge on the wheel-side shaft. Returns the gear and hinge so the input and brake
        /// code can drive them.
        /// </summary>
        private (Gear gear,  Hinge brakeHinge) CreateSideDriveTrainN(Differential differential, RotationalActuator actuator)
        {
            // Init the shafts and couplings
            var shaft0 = new Shaft();
            var shaft1 = new Shaft();

            // Init a gear element and set the gear ratio
            var gear = new Gear();
            gear.setGearRatio(1);

            // Connexion between the elements
            differential.connect(shaft0);
            shaft0.connect(gear);
            gear.connect(shaft1);
            shaft1.connect(actuator);

            // Init the 1 dof constraint and create constraint between ground and rotational unit
            var restFrame = new Frame();
            var constraintPlaceholderBody = shaft1.getRotationalDimension().getOrReserveBody();
            // Rotates the hinge frame so its Z axis lies along the shaft's world direction, making
            // the hinge's free rotation the shaft's rotation so its motor can brake it.
            restFrame.setLocalRotate(new Quat(Vec3.Z_AXIS(), shaft1.getRotationalDimension().getWorldDirection()));
            var brakeHinge = new Hinge(constraintPlaceholderBody, restFrame);
            GetSimulation().add(brakeHinge);

            return (gear, brakeHinge);
        }

        /// <summary>
        /// Updates the inspector flag and the AGX clutch together so they stay in sync.
        /// </summary>
        public void SetLeftClutch(bool enabler)
        {
            _leftClutchBool = enabler;
            _leftClutch.setEngage(enabler);
        }

        public void SetRightClutch(bool enabler)
        {
            _rightClutchBool = enabler;
            _rightClutch.setEngage(enabler);
        }

        /// <summary>
        /// Writes one ratio to both sides directly, without the brake, clutch, animation and
        /// throttle steps of SetGearDirectionTracks.
        /// </summary>
        public void SetGearDirection(float gearRange)
        {
            _rightGearRange = gearRange;
            _leftGearRange = gearRange;
            SetGearValueLeft(gearRange);
            SetGearValueRight(gearRange);
        }

        /// <summary>
        /// Applies a track input pair: brakes, snapping, per-side gear ratios and animations,
        /// steering, clutches and throttle, in that order.
        /// </summary>
        public void SetGearDirectionTracks(float leftGearRange, float rightGearRange)
        {
            // Decided on the raw inputs before snapping: brakes apply fully only when both are
            // exactly 0, and release completely otherwise.
            SetBrake((leftGearRange == 0 && rightGearRange == 0) ? 1 : 0);

            #region NormalizeInputs

            // Values of 0.5 or more in size snap to ±1 (0.7 gives 1, -0.6 gives -1); smaller
            // values such as 0.3 pass through unchanged.
            if (leftGearRange >= 0.5f)
            {
                leftGearRange = 1;
            }

            if (leftGearRange <= -0.5f)
            {
                leftGearRange = -1;
            }

            if (rightGearRange >= 0.5f)
            {
                rightGearRange = 1;
            }

            if (rightGearRange <= -0.5f)
            {
                rightGearRange = -1;
            }

            #endregion

            // Gear ratios, animation and stored input change only when the snapped value differs
            // from the stored one.
            if (_leftGearRange != leftGearRange)
            {
                // The clutch is disengaged while the ratio changes, then re-engaged further down
                // if the input is non-zero.
                SetLeftClutch(false);
                _leftGearRange = leftGearRange;
                SetLeftTrackAnimValue(leftGearRange);
                SetGearValueLeft(_leftGearRange);
            }

            if (_rightGearRange != rightGearRange)
            {
                SetRightClutch(false);
                _rightGearRange = rightGearRange;
                SetRightTrackAnimValue(rightGearRange);
                SetGearValueRight(_rightGearRange);
            }

            if (steeringComponent != null)
            {
                // Steering gets the snapped values, so it sees -1 or 1 for firm inputs.
                steeringComponent.SelectSteerDirection(leftGearRange, rightGearRange);
            }

            SetLeftClutch(leftGearRange != 0);
            SetRightClutch(rightGearRange != 0);
            // Any non-zero side raises the throttle; with both at zero it returns to 0.
            SetTracksThrottle(leftGearRange != 0 || rightGearRange != 0);
        }

        private void SetTracksThrottle(bool trackInput)
        {
            var throttle = 0f;
            if (trackInput)
            {
                // The gear ratio is mirrored inside its range as max - ratio + min, so a lower
                // ratio gives a larger value (min 1, max 5, ratio 2 gives 4). The result is
                // rescaled from the ratio range to 0–1 and then into the throttle reference range.
                throttle = MathUtils.Scale(MathUtils.Scale(excavatorGearBox.maxGearRatio - excavatorGearBox.gearRatio + excavatorGearBox.minGearRatio, excavatorGearBox.minGearRatio, excavatorGearBox.maxGearRatio, 0, 1), 0, 1, minThrottleReference, maxThrottleReference);
            }

            _combustionEngine.setThrottle(throttle);
        }

        private void SetGearValueLeft(float value)
        {
            // Each wheel gear's ratio equals the track input, so 1 drives at 1:1, -1 reverses and
            // 0.3 gives a ratio of 0.3.
            foreach (var gear in _leftGears)
            {
                gear.setGearRatio(value);
            }
        }

        private void SetGearValueRight(float value)
        {
            foreach (var gear in _rightGears)
            {
                gear.setGearRatio(value);
            }
        }
    }
