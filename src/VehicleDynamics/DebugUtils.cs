/*
 * Static utility class in VehicleDynamics with no members declared.
 */
namespace VehicleDynamics
{
    public static class DebugUtils
    {
    }
}
