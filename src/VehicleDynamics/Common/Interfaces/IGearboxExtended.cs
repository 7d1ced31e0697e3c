/*
 * Extends IGearbox with an int Gear query, which TelemetryProducer publishes as GearShift.
 */
namespace VehicleDynamics.Common.Interfaces
{
    public interface IGearboxExtended : IGearbox
    {
        int Gear();
    }
}
