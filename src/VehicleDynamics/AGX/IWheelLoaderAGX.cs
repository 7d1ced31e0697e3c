namespace VehicleDynamics.AGX
{
    /// <summary>A wheel loader's tools.</summary>
    public interface IWheelLoaderAGX
    {
    }
}
