/*
 * Inclinometer contract exposing pitching and rolling as read-only floats.
 */
namespace VehicleDynamics
{
    public interface IInclinometer
    {
        float Pitching { get; }
        float Rolling { get; }
    }
}
