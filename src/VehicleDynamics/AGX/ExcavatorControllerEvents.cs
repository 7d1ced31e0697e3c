/*
 * Static class in the AGX namespace with no members declared.
 */
namespace VehicleDynamics.AGX
{
    public static class ExcavatorControllerEvents
    {
    }
}
