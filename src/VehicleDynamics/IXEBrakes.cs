/*
 * Brake contract; telemetry reads NormalizedBrake and ParkingBrake but not Effectiveness.
 */
namespace VehicleDynamics
{
    public interface IXEBrakes
    {
        float NormalizedBrake { get; set; }
        bool ParkingBrake { get; set; }
        float Effectiveness { get; set; }
    }
}
