namespace VehicleDynamics.Common.Interfaces
{
    /// <summary>A gearbox with the preselected gear and the XE gear readouts.</summary>
    public interface IGearboxExtended : IGearbox
    {
    }
}
