namespace VehicleDynamics
{
    /// <summary>A vehicle's wheels.</summary>
    public interface IWheels
    {
    }
}
