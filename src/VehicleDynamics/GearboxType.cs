/*
 * Two gearbox kinds: Automatic is 0 and Manual is 1.
 */
namespace VehicleDynamics
{
    public enum GearboxType
    {
        Automatic,
        Manual
    }
}
