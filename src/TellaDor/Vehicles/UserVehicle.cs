using UnityEngine;
using VehicleDynamics.ComponentBasedModel;

namespace TellaDor.Vehicles
{
    /// <summary>The root component of a user vehicle's layout (what the vehicle prefab holds).</summary>
    public class UserVehicle : MonoBehaviour, IUserVehicle
    {
        [SerializeField] private int vehicleId;

        public ConfigurableVehicle Dynamics
        {
            get { return GetComponentInChildren<ConfigurableVehicle>(true); }
        }

        public int Id
        {
            get { return vehicleId; }
            set { vehicleId = value; }
        }
    }
}
