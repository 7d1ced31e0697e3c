/*
 * Gearbox-related interface in the common namespace; it declares no members.
 */
namespace VehicleDynamics.Common.Interfaces
{
    public interface IGearboxExcavator
    {
    }
}
