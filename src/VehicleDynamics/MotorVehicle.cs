/*
 * A remote vehicle helper that is its own graphic vehicle. Component lookups search it and all its
 * children, inactive ones included.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class MotorVehicle : MonoBehaviour, IRemoteVehicleHelper
    {
        public MotorVehicle GraphicVehicle
        {
            get { return this; }
        }

        public T GetComponentInGraphicVehicle<T>()
        {
            return GetComponentInChildren<T>(true);
        }
    }
}
