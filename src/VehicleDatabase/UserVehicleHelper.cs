/*
 * Per-vehicle data holder read by the vehicle services: the HUD settings, non-null by default, and
 * the AGX vehicle parameters.
 */
using UnityEngine;

namespace VehicleDatabase
{
    public class UserVehicleHelper : MonoBehaviour
    {
        public HudData HudData = new HudData();
        public AGXVehicleParametersData AGXVehicleParameters;
    }
}
