using AGXUnity;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;

/// <summary>The dumper's drive train: speed from its chassis body, slope from its heading, and the throttle.</summary>
public class DumperDrivetrain : DriveTrainController, IThrotle
{
    [SerializeField] private RigidBody chassis;

    public float NormalizedThrotle { get; set; }

    public float GetSpeedMeterPerSecond()
    {
        return chassis.LinearVelocity.magnitude;
    }

    public override float GetCurrentSpeed()
    {
        return GetSpeedMeterPerSecond() * 3.6f;
    }

    /// <summary>The slope the vehicle faces, in percent (rise over run), positive uphill.</summary>
    public float GetInclinationPercent()
    {
        Vector3 forward = transform.forward;
        float run = new Vector2(forward.x, forward.z).magnitude;
        return run > 0 ? forward.y / run * 100f : 0f;
    }
}
