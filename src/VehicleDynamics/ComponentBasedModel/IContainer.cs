/*
 * Looks up vehicle components by type; callers here treat null as an absent part.
 */
namespace VehicleDynamics.ComponentBasedModel
{
    public interface IContainer
    {
        T GetVehicleComponent<T>();
    }
}
