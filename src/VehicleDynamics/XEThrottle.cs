/*
 * Vehicle component that can freeze the throttle. While locked, NormalizedThrottle reports the
 * value captured at lock time, and setting it only changes the hidden live value. Each set
 * forwards the effective value to the vehicle's IThrotle, if InjectDependencies found one.
 */
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics
{
    public class XEThrottle : BaseVehicleComponent
    {
        private float _throttle;
        private float _lockedThrottle;
        private IThrotle _vehicleThrotle;

        public bool IsThrottleLocked { get; private set; }

        public float NormalizedThrottle
        {
            get { return IsThrottleLocked ? _lockedThrottle : _throttle; }
            set
            {
                _throttle = value;
                if (_vehicleThrotle != null) _vehicleThrotle.NormalizedThrotle = NormalizedThrottle;
            }
        }

        public override void InjectDependencies(IContainer container)
        {
            _vehicleThrotle = container.GetVehicleComponent<IThrotle>();
        }

        /// <summary>
        /// Sets state without forwarding it to IThrotle; the vehicle throttle changes on the next
        /// set.
        /// </summary>
        public void Initialize(float throttle, float lockedThrottle, bool locked)
        {
            _throttle = throttle;
            _lockedThrottle = lockedThrottle;
            IsThrottleLocked = locked;
        }

        public void LockThrottle()
        {
            _lockedThrottle = _throttle;
            IsThrottleLocked = true;
        }

        public void UnlockThrottle()
        {
            IsThrottleLocked = false;
            // Re-applies the live value, so input given while locked takes effect as soon as the
            // throttle is unlocked.
            NormalizedThrottle = _throttle;
        }
    }
}
