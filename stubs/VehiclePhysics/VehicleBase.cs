// Stand-in for Vehicle Physics Pro's VehicleBase, VehicleBehaviour and VPWheelDeviceInput: the names the project derives from, no vehicle dynamics.
using UnityEngine;

namespace VehiclePhysics
{
    public class VehicleBase : MonoBehaviour
    {
        private void OnEnable()
        {
            foreach (var behaviour in GetComponentsInChildren<VehicleBehaviour>()) behaviour.Attach(this);
        }
    }

    public class VehicleBehaviour : MonoBehaviour
    {
        public VehicleBase vehicle { get; private set; }

        public virtual void OnEnableVehicle() { }

        internal void Attach(VehicleBase owner)
        {
            if (vehicle != null) return;
            vehicle = owner;
            OnEnableVehicle();
        }

        protected virtual void OnEnable()
        {
            var owner = GetComponentInParent<VehicleBase>();
            if (owner != null && owner.isActiveAndEnabled) Attach(owner);
        }
    }

    public class VPWheelDeviceInput : VehicleBehaviour { }
}

namespace VehiclePhysics
{
    /// <summary>Scales the tyre friction of a vehicle's wheels; keeps the multiplier it was given per vehicle.</summary>
    public static class VPTireFrictionMultiplier
    {
        private static readonly System.Collections.Generic.Dictionary<VehicleBase, float> multipliers = new System.Collections.Generic.Dictionary<VehicleBase, float>();

        public static void SetFrictionMultiplierInAllWheels(VehicleBase vehicle, float multiplier)
        {
            if (vehicle != null) multipliers[vehicle] = multiplier;
        }

        public static float GetFrictionMultiplier(VehicleBase vehicle)
        {
            float multiplier;
            return multipliers.TryGetValue(vehicle, out multiplier) ? multiplier : 1f;
        }
    }
}
