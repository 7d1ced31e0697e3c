namespace VehicleDynamics.ComponentBasedModel
{
    /// <summary>The vehicle that holds the components: they find each other through it.</summary>
    public interface IContainer
    {
        T GetVehicleComponent<T>();
    }
}
