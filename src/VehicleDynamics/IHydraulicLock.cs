namespace VehicleDynamics
{
    /// <summary>The safety lever that cuts the hydraulics of the tools.</summary>
    public interface IHydraulicLock
    {
        bool IsLocked { get; }
    }
}
