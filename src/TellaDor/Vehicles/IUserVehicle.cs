/*
 * Contract for a spawned user vehicle: its dynamics component, its root GameObject and component
 * lookups within it.
 */
using UnityEngine;
using VehicleDynamics.ComponentBasedModel;

namespace TellaDor.Vehicles
{
    public interface IUserVehicle
    {
        ConfigurableVehicle Dynamics { get; }
        GameObject Model3D { get; }
        T GetComponentInVehicle<T>();
        T[] GetComponentsInVehicle<T>();
    }
}
