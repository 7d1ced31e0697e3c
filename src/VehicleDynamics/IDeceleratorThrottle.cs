/*
 * Decelerator throttle interface; it declares no members.
 */
namespace VehicleDynamics
{
    public interface IDeceleratorThrottle
    {
    }
}
