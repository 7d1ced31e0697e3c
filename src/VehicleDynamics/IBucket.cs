/*
 * Bucket interface in VehicleDynamics; it declares no members.
 */
namespace VehicleDynamics
{
    public interface IBucket
    {
    }
}
