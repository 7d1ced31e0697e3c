using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>The root of a vehicle's graphic copy, which shows the trainee's vehicle in the instructor seat.</summary>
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
