namespace VehicleDynamics
{
    /// <summary>The vehicle's tilt in degrees: forward or back (pitching) and to the side (rolling).</summary>
    public interface IInclinometer
    {
        float Pitching { get; }
        float Rolling { get; }
    }
}
