/*
 * Turns a normalized brake input into torque by scaling it with `maxBrakeTorqueConfig`, which
 * starts at 1000. The input is not clamped, so 0.25 gives 250 and 1.5 gives 1500.
 */
using UnityEngine;

namespace VehicleDynamics.Components
{
    public class SimpleBrake
    {
        [SerializeField]
        public float maxBrakeTorqueConfig { get; set; }

        public SimpleBrake()
        {
            maxBrakeTorqueConfig = 1000;

        }

        public float doBrake(float _normalizedBrakeApplied)
        {
            return maxBrakeTorqueConfig * _normalizedBrakeApplied;
        }

    }
}
