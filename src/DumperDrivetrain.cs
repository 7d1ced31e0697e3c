/*
 * Sets up the drive train and reports speed and slope. Initialize readies any DumperGearBox and
 * XEGearBox on the same object, then adds a power line to the simulation with a combustion engine
 * at zero throttle. A shaft joins the engine to the dry clutch only when a DumperGearBox exists.
 * Speed comes from the chassis body's velocity along its own forward axis, and slope comes from
 * this object's forward direction.
 */
using agxDriveTrain;
using agxPowerLine;
using AGXUnity;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;

/// <summary>The dumper's drive train: speed from its chassis body, slope from its heading, and the throttle.</summary>
public class DumperDrivetrain : DriveTrainController, IThrotle
{
    [SerializeField] private RigidBody chassis;

    public float NormalizedThrotle { get; set; }

    protected override bool Initialize()
    {
        base.Initialize();
        DumperGearBox gearBox = GetComponent<DumperGearBox>();
        if (gearBox) gearBox.Initialize();
        XEGearBox xeGearBox = GetComponent<XEGearBox>();
        if (xeGearBox) xeGearBox.Initialize();

        _powerLine = new PowerLine();
        GetSimulation().add(_powerLine);
        _combustionEngine = new CombustionEngine(_engineParameters);
        _combustionEngine.setThrottle(0);
        _powerLine.add(_combustionEngine);
        if (gearBox)
        {
            Shaft engineShaft = new Shaft();
            _combustionEngine.connect(engineShaft);
            engineShaft.connect(gearBox.AGXDryClutch);
        }
        return true;
    }

    // Signed: negative in reverse
    public float GetSpeedMeterPerSecond()
    {
        return Vector3.Dot(chassis.LinearVelocity, chassis.transform.forward);
    }

    public override float GetCurrentSpeed()
    {
        // Converts metres per second to kilometres per hour: 10 m/s gives 36, and reverse stays
        // negative.
        return GetSpeedMeterPerSecond() * 3.6f;
    }

    public float GetInclinationPercent()
    {
        Vector3 forward = transform.forward;
        float run = new Vector2(forward.x, forward.z).magnitude;
        // Rise over horizontal run as a percentage: forward (0, 0.1, 0.995) gives about 10, and
        // pointing straight up or down leaves no run and returns 0.
        return run > 0 ? forward.y / run * 100f : 0f;
    }
}
