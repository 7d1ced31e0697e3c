namespace VehicleDynamics
{
    /// <summary>What a vehicle can carry.</summary>
    public interface ILoadManager
    {
        float GetMaxLoad();
    }
}
