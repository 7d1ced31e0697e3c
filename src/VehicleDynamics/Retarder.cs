/*
 * Serialized retarder torque settings that can be read and written. HasSettings is true only when
 * the maximum torque is positive, whatever the peak torque is.
 */
using UnityEngine;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics
{
    public class Retarder : BaseVehicleComponent, IRetarder
    {
        [SerializeField] private float maxTorque;
        [SerializeField] private float peakTorque;

        public bool HasSettings
        {
            get { return maxTorque > 0; }
        }

        public float MaxTorque
        {
            get { return maxTorque; }
            set { maxTorque = value; }
        }

        public float PeakTorque
        {
            get { return peakTorque; }
            set { peakTorque = value; }
        }
    }
}
