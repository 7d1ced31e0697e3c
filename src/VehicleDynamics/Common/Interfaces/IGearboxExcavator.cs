namespace VehicleDynamics.Common.Interfaces
{
    /// <summary>The excavator's speed-wheel gearbox.</summary>
    public interface IGearboxExcavator
    {
    }
}
