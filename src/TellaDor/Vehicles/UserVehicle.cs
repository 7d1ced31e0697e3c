/*
 * Unity component that implements IUserVehicle on the vehicle's root object. Each lookup searches
 * this GameObject and all its children, inactive ones included, and runs again on every call. The
 * serialized id can be read or reassigned through Id.
 */
using UnityEngine;
using VehicleDynamics.ComponentBasedModel;

namespace TellaDor.Vehicles
{
    public class UserVehicle : MonoBehaviour, IUserVehicle
    {
        [SerializeField] private int vehicleId;

        public ConfigurableVehicle Dynamics
        {
            get { return GetComponentInChildren<ConfigurableVehicle>(true); }
        }

        public GameObject Model3D
        {
            get { return gameObject; }
        }

        public T GetComponentInVehicle<T>()
        {
            return GetComponentInChildren<T>(true);
        }

        public T[] GetComponentsInVehicle<T>()
        {
            return GetComponentsInChildren<T>(true);
        }

        public int Id
        {
            get { return vehicleId; }
            set { vehicleId = value; }
        }
    }
}
