namespace VehicleDynamics
{
    /// <summary>The retarder that brakes the drive line on descents.</summary>
    public interface IRetarder
    {
        bool HasSettings { get; }
        float MaxTorque { get; set; }
        float PeakTorque { get; set; }
    }
}
