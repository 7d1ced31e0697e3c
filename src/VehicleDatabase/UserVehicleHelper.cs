using UnityEngine;

namespace VehicleDatabase
{
    /// <summary>What a vehicle's kind tells the HUD and the terrain, on the vehicle.</summary>
    public class UserVehicleHelper : MonoBehaviour
    {
        public HudData HudData = new HudData();
        public AGXVehicleParametersData AGXVehicleParameters;
    }
}
