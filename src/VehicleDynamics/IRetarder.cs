/*
 * Retarder torque contract; TelemetryProducer reads MaxTorque only when HasSettings is true.
 */
namespace VehicleDynamics
{
    public interface IRetarder
    {
        bool HasSettings { get; }
        float MaxTorque { get; set; }
        float PeakTorque { get; set; }
    }
}
