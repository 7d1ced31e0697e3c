namespace VehicleDynamics.Common.Interfaces
{
    /// <summary>A gearbox with the preselected gear and the XE gear readouts.</summary>
    public interface IGearboxExtended : IGearbox
    {
        /// <summary>The engaged gear: negative in reverse, 0 in neutral.</summary>
        int Gear();
    }
}
