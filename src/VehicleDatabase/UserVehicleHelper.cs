using UnityEngine;

namespace VehicleDatabase
{
    /// <summary>What a vehicle's kind tells the HUD, on the vehicle.</summary>
    public class UserVehicleHelper : MonoBehaviour
    {
        public HudData HudData = new HudData();
    }
}
