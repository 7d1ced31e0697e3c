/*
 * Builds an AGX power line for a four-wheel vehicle and drives it from throttle and brake inputs
 * each frame. Initialize chains engine, clutch, gearbox gear and a locked rear differential, then
 * branches a ratio gear off the same output shaft to an open front differential. Each differential
 * feeds two side drivetrains that turn the wheel hinges through rotational actuators. Braking uses
 * the wheel hinges' one-dimensional motors held at zero speed. Update reads XEBrakes, sets
 * throttle, zeroes the gear ratio in neutral or in high gears at low speed, and in four-wheel mode
 * locks the front differential on steep ground. Initialize must run before Update.
 */
using agx;
using agxDriveTrain;
using agxPowerLine;
using agxPowerLine.Motors;
using agxSDK;
using System;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using VehicleDynamics.ComponentBasedModel.UserInterface;
using Vector3 = UnityEngine.Vector3;

public class BackhoeLoaderDriveTrain : DriveTrainController, IThrotle, ITractionControl
{
    [HideInInspector]
    public bool isThrottleLocked;
    [HideInInspector]
    public float throttleLockedValue;

    [SerializeField]
    AGXUnity.RigidBody _bodyRigidbody;
    [SerializeField]
    AGXUnity.Constraint _frontLeftHingeGO, _frontRightHingeGO, _backLeftHingeGO, _backRightHingeGO;
    [SerializeField]
    bool handBrake;
    [Range(-1.0f, 1f)]
    private float _leftGearValue;
    [Range(-1.0f, 1f)]
    private float _rightGearValue;
    [SerializeField]
    private bool frontBrake;
    [SerializeField, Range(0.0f, 1f)]
    float brakeValue;


    private Hinge _frontLeftHinge, _frontRightHinge, _backLeftHinge, _backRightHinge;
    private Gear _leftGear, _rightGear, _backLeftGear, _backRightGear;
    /// <summary>
    /// Speed in km/h, cached once per Update; the gear-ratio block and the front-differential
    /// auto-lock both read this copy instead of recomputing it.
    /// </summary>
    [SerializeField]
    private float speedValue;
    private Hinge _frontLeftBrakeHinge, _frontRightBrakeHinge, _backLeftBrakeHinge, _backRightBrakeHinge;
    [SerializeField]
    private float brakeTemperature;
    [SerializeField]
    private float time;
    [SerializeField]
    private float retardedBrakeValue, fullBrakeValue;

    private bool _enableEngine;
    private ProgressiveGearBox4x4 gearBox;
    private XEThrottle _XETrottle;
    private XEBrakes _XEBrakes;
    private WheelLoaderController _wheelLoaderController;
    private IRabbitTurtleComponent _rabbitTurtleComponent;
    [SerializeField]
    private float bucketValueBlockForwardThresshold;
    [SerializeField]
    private float loadPercenToBlockForwardThreeshold;
    [SerializeField]
    private bool stoppedDiggingandMoving;

    /// <summary>
    /// Wheel hinges in a fixed order: back-left, back-right, front-left, front-right.
    /// ApplyBrakeTorque relies on indices 0 and 1 being rear and 2 and 3 being front.
    /// </summary>
    private Hinge[] _brakes;

    /// <summary>
    /// Normalized throttle from 0 to 1. Update passes it to SetThrottle only while IsWorking
    /// returns true, and CalculateCustomRPM maps it to a target RPM.
    /// </summary>
    public float NormalizedThrotle { get => _throttle; set => _throttle = value; }

    /// <summary>
    /// Chains differential, shaft, 1:1 gear, shaft and wheel actuator. It then adds to the
    /// simulation a hinge on the actuator shaft's rotational body, with the frame's Z axis turned
    /// onto the shaft's world direction. Returns the gear and that hinge, which callers store in
    /// the brake-hinge fields.
    /// </summary>
    private (Gear, Hinge) createSideDrivetrain(Differential differential, RotationalActuator actuator)
    {
        // Shaft between differential and gear.
        Shaft shaft = new Shaft();
        // Side gear with 90 degree connection between differential pinion and drive axle.
        Gear gear = new Gear();
        // Direct 1:1 transmission ratio.
        gear.setGearRatio(1);
        // Connect pinion shafts.
        differential.connect(shaft);
        shaft.connect(gear);
        // Connect shaft between side gear and wheel with actuator.
        Shaft actuatorShaft = new Shaft();
        gear.connect(actuatorShaft);
        actuatorShaft.connect(actuator);

        // Create brakes using a hinge on a frame along the wheel drive axle.
        Frame frame = new Frame();
        agx.RigidBody torqueBody = actuatorShaft.getRotationalDimension().getOrReserveBody();
        frame.setLocalRotate(new Quat(Vec3.Z_AXIS(), actuatorShaft.getRotationalDimension().getWorldDirection()));
        Hinge hinge = new Hinge(torqueBody, frame);
        GetSimulation().add(hinge);
        // Hinge used to detect wheel rotational speed.
        return (gear, hinge);
    }

    /// <summary>
    /// Connects a pinion shaft from the differential straight into the actuator with no side gear,
    /// and builds the hinge on a second shaft that is also attached to the actuator.
    /// </summary>
    private Hinge createBackBrake(Differential differential, RotationalActuator actuator)
    {
        Shaft pinionShaft = new Shaft();
        differential.connect(pinionShaft);
        pinionShaft.connect(actuator);
        Shaft shaft = new Shaft();
        shaft.connect(actuator);

        // Create brakes using a hinge on a frame along the wheel drive axle.
        Frame frame = new Frame();
        agx.RigidBody torqueBody = shaft.getRotationalDimension().getOrReserveBody();
        frame.setLocalRotate(new Quat(Vec3.Z_AXIS(), shaft.getRotationalDimension().getWorldDirection()));
        Hinge hinge = new Hinge(torqueBody, frame);
        GetSimulation().add(hinge);
        return hinge;
    }

    protected override bool Initialize()
    {
        base.Initialize();

        // A missing gearbox only prints a message, but the wiring below uses gearBox.clutch and
        // gearBox.gear directly, so this component is required.
        gearBox = GetComponent<ProgressiveGearBox4x4>();
        if (gearBox) gearBox.Initialize();
        else print("WheelLoaderDriveTrain: Gearbox not found.");

        _XETrottle = GetComponent<XEThrottle>();
        if (_XETrottle) _XETrottle.Initialize(0, 0, false);
        else print("WheelLoaderDriveTrain: XEThrottle not found.");

        // XEBrakes is likewise only reported here, yet Update and SetThrottle read it every frame.
        _XEBrakes = GetComponent<XEBrakes>();
        if (!_XEBrakes) print("WheelLoaderDriveTrain: XEBrakes not found.");

        _wheelLoaderController = GetComponent<WheelLoaderController>();
        if (!_wheelLoaderController) print("WheelLoaderDriveTrain: WheelLoaderController not found.");

        // CalculateCustomRPM reads this without a null check to choose its RPM range.
        _rabbitTurtleComponent = GetComponent<IRabbitTurtleComponent>();

        
        // GetInitialized makes sure each AGXUnity constraint has its native object before it is
        // cast to a native Hinge.
        _frontLeftHinge = _frontLeftHingeGO.GetInitialized<AGXUnity.Constraint>().Native.asHinge();
        _frontRightHinge = _frontRightHingeGO.GetInitialized<AGXUnity.Constraint>().Native.asHinge();
        _backLeftHinge = _backLeftHingeGO.GetInitialized<AGXUnity.Constraint>().Native.asHinge();
        _backRightHinge = _backRightHingeGO.GetInitialized<AGXUnity.Constraint>().Native.asHinge();

        // The hinges' speed controllers start disabled so that only the power-line actuators turn
        // the wheels; ApplyBrakeTorque later switches the same hinges' motors on when braking.
        _frontLeftHingeGO.GetComponent<AGXUnity.TargetSpeedController>().Enable = false;
        _frontRightHingeGO.GetComponent<AGXUnity.TargetSpeedController>().Enable = false;
        _backLeftHingeGO.GetComponent<AGXUnity.TargetSpeedController>().Enable = false;
        _backRightHingeGO.GetComponent<AGXUnity.TargetSpeedController>().Enable = false;

        _powerLine = new PowerLine();
        GetSimulation().add(_powerLine);

        // The engine starts disabled with zero throttle and runs only after StartEngine enables
        // it.
        _combustionEngine = new CombustionEngine(_engineParameters);
        _combustionEngine.setThrottle(0);
        _powerLine.add(_combustionEngine);
        _combustionEngine.setEnable(false);

        Shaft engineShaft = new Shaft();
        Shaft shaftA = new Shaft();
        Shaft shaftB = new Shaft();
        // The rear differential is locked so both rear wheels turn together; the front one starts
        // open and is locked only by the auto-lock logic.
        Differential differential = new Differential();
        differential.setLock(true);
        frontDifferential = new Differential();
        frontDifferential.setLock(false);

        // Configure power line from engine to gear box to differential. Shafts for connections.
        _combustionEngine.connect(engineShaft);
        engineShaft.connect(gearBox.clutch);
        gearBox.clutch.connect(shaftA);
        shaftA.connect(gearBox.gear);
        gearBox.gear.connect(shaftB);
        shaftB.connect(differential);

        // The front branch takes its input from shaftB, the shaft that also feeds the rear
        // differential, through the ratio radiusRear / radiusFront; for example, radii 0.8 and 0.6
        // give about 1.33.
        frontGearComp = new Gear();
        //This line is to connect the front differential shaft to the same shaft as the transfer case, so the front wheels can rotate manually
        frontGearComp.setGearRatio(radiusRear / radiusFront);
        frontGearInputShaft = new Shaft();
        frontGearOutputShaft = new Shaft();
        shaftB.connect(frontGearInputShaft);
        frontGearInputShaft.connect(frontGearComp);
        frontGearComp.connect(frontGearOutputShaft);
        frontGearOutputShaft.connect(frontDifferential);


        // Create wheel rotational actuators with default rotation direction.
        RotationalActuator rightActuator = new RotationalActuator(_frontRightHinge);
        RotationalActuator leftActuator = new RotationalActuator(_frontLeftHinge);
        RotationalActuator backLeftActuator = new RotationalActuator(_backLeftHinge);
        RotationalActuator backRightActuator = new RotationalActuator(_backRightHinge);

        // Must run before the traction calls. It fills _brakes with the wheel hinges, and the
        // later reassignment of the brake-hinge fields to the new drivetrain hinges leaves the
        // array unchanged.
        InitalizeBrakes();
        ApplyRearTraction(differential, backRightActuator, backLeftActuator);
        ApplyFrontTraction(frontDifferential, rightActuator, leftActuator);

        // Starts in two-wheel mode, which sets the front gear ratio to 0 and overrides the ratio
        // set above.
        SetTractionMode(TractionMode.TwoWD);

        CalculateMass();
        return true;
    }

    void InitalizeBrakes()
    {
        _frontLeftBrakeHinge = _frontLeftHinge;
        _frontRightBrakeHinge = _frontRightHinge;
        _backLeftBrakeHinge = _backLeftHinge;
        _backRightBrakeHinge = _backRightHinge;

        _brakes = (new Hinge[] { _backLeftBrakeHinge, _backRightBrakeHinge, _frontLeftBrakeHinge, _frontRightBrakeHinge });
    }

    [SerializeField, Range(0.0f, 1f)]
    private float _throttle;

    private void ApplyRearTraction(Differential differential, RotationalActuator rightActuator, RotationalActuator leftActuator)
    {
        (_backRightGear, _backRightBrakeHinge) = createSideDrivetrain(differential, rightActuator);
        (_backLeftGear, _backLeftBrakeHinge) = createSideDrivetrain(differential, leftActuator);
    }

    private void ApplyFrontTraction(Differential differential, RotationalActuator rightActuator, RotationalActuator leftActuator)
    {
        (_rightGear, _frontRightBrakeHinge) = createSideDrivetrain(differential, rightActuator);
        (_leftGear, _frontLeftBrakeHinge) = createSideDrivetrain(differential, leftActuator);
    }

    /// <summary>
    /// Order matters: the keyboard brake value is applied first and then overwritten in the same
    /// frame by the XEBrakes value, and the gear block runs only after speedValue is refreshed.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (!allowExternalInput)
        {
            KeyboardInputs();
            SetBrake(brakeValue);
        }

        if (IsWorking())
        { 
            SetThrottle(_throttle);
        }

        speedValue = GetCurrentSpeed();
        // Runs whatever allowExternalInput says, so XEBrakes sets the final brake torque each
        // frame. SetBrake reads handBrake before the next line refreshes it, so a parking-brake
        // change takes effect one frame later.
        SetBrake(_XEBrakes.NormalizedBrake);
        SetHandBrake(_XEBrakes.ParkingBrake);
        CheckSpeedAndBlockGearRatio();


        if (_current4x4Enabled)
        {
            AutoLockFrontDiffIfNeeded();
        }
    }



    /// <summary>
    /// Splits the RPM range: turtle mode spans _minRPM to this value, and rabbit mode spans this
    /// value to _maxRPM.
    /// </summary>
    [SerializeField]
    private float _middleRpms;

    void KeyboardInputs()
    {
        // _enableEngine records the last toggle request, not whether the engine is actually
        // running.
        if (Input.GetKeyDown(KeyCode.A))
        {
            _enableEngine = !_enableEngine;
            StartEngine(_enableEngine);
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            frontBrake = !frontBrake;
        }
    }

    /// <summary>
    /// Converts body speed from m/s to km/h and rounds it to one decimal. For example, 2.47 m/s
    /// gives 8.892, times 10 is 88.92, which rounds to 89, so 8.9 km/h. This is the magnitude of
    /// the full velocity, so it is never negative and carries no direction.
    /// </summary>
    public override float GetCurrentSpeed()
    {
        return Mathf.Round(_bodyRigidbody.LinearVelocity.magnitude * 3.6f * 10f) / 10f;
    }

    /// <summary>
    /// True only in automatic gear D above 0.1 km/h; because speed has no sign, rolling backwards
    /// in D also counts.
    /// </summary>
    public override bool IsGoingForward()
    {
        return gearBox.GetAutomaticMode() == GearboxAutomaticGear.D && GetCurrentSpeed() > 0.1f;
    }

    /// <summary>
    /// Scales throttle down by the pedal brake: throttle 0.8 with brake 0.25 gives 0.6, and full
    /// brake cuts throttle to 0.
    /// </summary>
    public override void SetThrottle(float throttle)
    {
        float engineThrottle = (1.0f - _XEBrakes.NormalizedBrake) * throttle;
        _combustionEngine.setThrottle(engineThrottle);
    }

    /// <summary>
    /// Turtle mode maps throttle 0 to 1 onto _minRPM to _middleRpms, and rabbit mode onto
    /// _middleRpms to _maxRPM; a stopped engine targets 0. customRPM then closes a fraction
    /// deltaTime / rpmAnimModifier of the gap each frame.
    /// </summary>
    protected override void CalculateCustomRPM()
    {
        if (!_rabbitTurtleComponent.IsRabbitModeActive)
        {
            desiredRPM = IsEngineStarted() ? MathUtils.Scale(_throttle, 0f, 1f, _minRPM, _middleRpms) : 0;
        }
        else
        {
            desiredRPM = IsEngineStarted() ? MathUtils.Scale(_throttle, 0f, 1f, _middleRpms, _maxRPM) : 0;
        }
        customRPM = Mathf.Lerp(customRPM, desiredRPM, Time.deltaTime / rpmAnimModifier);
    }

    /// <summary>
    /// Forces the gearbox ratio to 0 in neutral, or below 9 km/h when the gear is above 2 or below
    /// -2. At 5 km/h, gear 3 is blocked and gear 2 is not. Lifting the block only clears the flag;
    /// the ratio is not restored here.
    /// </summary>
    private void CheckSpeedAndBlockGearRatio()
    {
        if (gearBox.leverGear == XEGearBox.LeverGears.N || (speedValue < 9 && (gearBox.XEGear > 2 || gearBox.XEGear < -2)))
        {
            gearBox.isGearRatioBlocked = true;
            gearBox.gear.setGearRatio(0);
            gearBox.desiredGearRatio = gearBox.currentGearRatio = 0;
            return;
        }
        gearBox.isGearRatioBlocked = false;
    }

    /// <summary>
    /// Set by SetTractionMode. Writing it directly only switches the auto-lock check in Update, not
    /// the front gear ratio or the friction.
    /// </summary>
    public bool _current4x4Enabled;

    /// <summary>
    /// Unless the parking brake is on, negative engine RPM forces full brake. Torque limits scale
    /// with the value: 0.4 gives 100000 front and 140000 rear, while the parking brake uses 500000
    /// on every wheel. The final value is stored in brakeValue, which Update re-applies when
    /// external input is off.
    /// </summary>
    public override void SetBrake(float value) 
    {
        if(!handBrake)
            if(GetRPMCombustionEngineAGX() < 0)
                value = 1;

        float brakeTorqueFront = handBrake ? 500000 : value * 250000;
        float brakeTorqueRear = handBrake ? 500000 : value * 350000;

        ApplyBrakeTorque(brakeTorqueFront, brakeTorqueRear, value, handBrake);
        brakeValue = value;
    }

    private void ApplyBrakeTorque(float brakeTorqueFront, float brakeTorqueRear, float value, bool handBrake)
    {
        for (int i = 0; i < _brakes.Length; i++)
        {
            var hinge = _brakes[i];

            // Indices 0 and 1 hold the rear hinges in _brakes, and 2 and 3 the front.
            float torque = i >= 2 ? brakeTorqueFront : brakeTorqueRear;

            // A motor held at zero speed with a symmetric force range resists rotation up to that
            // torque, which is how braking is applied. It is switched off when there is no brake
            // input and no parking brake.
            hinge.getMotor1D().setEnable(value > 0 | handBrake);
            hinge.getMotor1D().setSpeed(0);
            hinge.getMotor1D().setForceRange(new RangeReal(-torque, torque));
        }
    }

    public void SetHandBrake(bool enabler)
    {
        handBrake = enabler;
    }

    public override void SetClutch(bool enabler)
    {
        
    }

    /// <summary>
    /// Four-wheel mode sets the front gear ratio to radiusRear / radiusFront and raises wheel
    /// friction; two-wheel mode sets the ratio to 0, so the front differential gets no drive. The
    /// front differential is unlocked on every call. frontDifferential and wheelsMaterials must
    /// already exist, so call this only after Initialize.
    /// </summary>
    public void SetTractionMode(TractionMode mode)
    {
        _current4x4Enabled = (mode == TractionMode.FourWD);

        if ((frontGearComp != null))
        {
            frontGearComp.setGearRatio(_current4x4Enabled ? radiusRear / radiusFront : 0);
        }

        if (gearBox != null)
        {
            gearBox.SetMode(_current4x4Enabled);
        }

        SetFriction(_current4x4Enabled);
        frontDifferential.setLock(false);
    }

    [SerializeField]
    private AGXUnity.ContactMaterial[] wheelsMaterials;
    [SerializeField]
    private float radiusRear;
    [SerializeField]
    private float radiusFront;

    /// <summary>
    /// Sets the same friction in both directions on every listed contact material: 1.5 in
    /// four-wheel mode and 1 otherwise.
    /// </summary>
    private void SetFriction(bool is4x4)
    {
        var friction = is4x4 ? 1.5f : 1f;
        for(int i = 0; i < wheelsMaterials.Length; i++)
        {
           wheelsMaterials[i].FrictionCoefficients = new Vector2(friction, friction);
        }

    }

    // ---------- AUTO FRONT-DIFF LOCK ------------------------------------
    private Gear frontGearComp;
    private Shaft frontGearInputShaft;
    private Shaft frontGearOutputShaft;
    private Differential frontDifferential;

    bool _requiresDifferentialLock;

    /// <summary>
    /// Locks the front differential below 2 km/h on ground tilted more than 15 degrees, and unlocks
    /// it otherwise. The native call happens only when the needed state differs from the cached
    /// _requiresDifferentialLock.
    /// </summary>
    private void AutoLockFrontDiffIfNeeded()
    {
        bool needLock = (speedValue < 2f) && IsOnSteepSlope(15f);   // only while very slow

        if (_requiresDifferentialLock == needLock)
            return;                                      // nothing changed

        _requiresDifferentialLock = needLock;
        frontDifferential.setLock(needLock);
    }

    /// <summary>
    /// Measures the total tilt between world up and body up, so roll counts as well as pitch; a
    /// body rolled 20 degrees on flat ground reads 20.
    /// </summary>
    bool IsOnSteepSlope(float degThreshold)
    {
        // look only at the rigid body, no extra traces
        float pitch = Vector3.Angle(Vector3.up, _bodyRigidbody.transform.up);
        return pitch > degThreshold;
    }
}
