/*
 * Excavator contract exposing only a read-only raw swing value.
 */
namespace VehicleDynamics
{
    public interface IExcavatorAGX
    {
        float RawSwingValue { get; }
    }
}
