/*
 * Read-only lock flag; HydraulicLock implements it with a settable setter.
 */
namespace VehicleDynamics
{
    public interface IHydraulicLock
    {
        bool IsLocked { get; }
    }
}
