/*
 * Automatic gear positions; as ints they run from P at 0 to D2 at 5, which is how telemetry
 * publishes them.
 */
namespace VehicleDynamics
{
    public enum GearboxAutomaticGear
    {
        P,
        R,
        N,
        D,
        D1,
        D2
    }
}
