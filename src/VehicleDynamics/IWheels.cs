/*
 * Wheels interface in VehicleDynamics; it declares no members.
 */
namespace VehicleDynamics
{
    public interface IWheels
    {
    }
}
