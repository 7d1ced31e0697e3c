using UnityEngine;
using VehicleDynamics.ComponentBasedModel;

namespace TellaDor.Vehicles
{
    /// <summary>A vehicle that a user drives; IVehicleService.MainVehicle is the trainee's.</summary>
    public interface IUserVehicle
    {
        ConfigurableVehicle Dynamics { get; }
        /// <summary>The vehicle's model: the GameObject that holds its parts.</summary>
        GameObject Model3D { get; }
        /// <summary>A part anywhere in the vehicle (inactive ones too), or null.</summary>
        T GetComponentInVehicle<T>();
        T[] GetComponentsInVehicle<T>();
    }
}
