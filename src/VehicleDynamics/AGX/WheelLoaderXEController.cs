/*
 * Turns joystick inputs into the wheel loader's boom, bucket and steer speed commands, and adds
 * automatic kickouts and boom floating. SetSteer writes its command straight through, while
 * SetBoom and SetBucket only store the latest manual command. SetConstraintsSpeed converts the
 * stored commands, letting a running kickout replace a joint's command until the joint is within
 * tolerance of its target. A manual command that HasValue accepts cancels that joint's kickout.
 * Floating mode releases the boom whenever the final boom command has no value.
 */
using AGXUnity;
using UnityEngine;

namespace VehicleDynamics.AGX
{
    /// <summary>The XE wheel loader's joystick functions: steer, boom and bucket commands, boom floating and kickouts.</summary>
    public class WheelLoaderXEController : WheelLoaderController
    {
        // Distance from the target at which a kickout stops
        [SerializeField] private float kickoutTolerance = 0.01f;

        /// <summary>
        /// Per-joint kickout state: whether its button is armed, the saved joint position, whether
        /// it is running, and the target it drives toward.
        /// </summary>
        private class Kickout
        {
            public bool ButtonActive;
            public float SavedPosition;
            public bool Running;
            public float Target;
        }

        private readonly Kickout _boomKickout = new Kickout();
        private readonly Kickout _bucketKickout = new Kickout();
        private bool _floatingMode;
        private float _boomCmd;
        private float _bucketCmd;

        public bool KickoutBoomButtonActive { get { return _boomKickout.ButtonActive; } }
        public bool KickoutBucketButtonActive { get { return _bucketKickout.ButtonActive; } }

        public void SetSteer(float value)
        {
            NormalizedSteerSpeedCmd = value;
        }

        public void SetBoom(float value)
        {
            _boomCmd = value;
            // Manual input stops a running boom kickout so the operator can take over; the kickout
            // does not resume when the input returns to rest.
            if (HasValue(value))
            {
                _boomKickout.Running = false;
            }
        }

        public void SetBucket(float value)
        {
            _bucketCmd = value;
            if (HasValue(value))
            {
                // Same takeover rule for the bucket: manual input ends its kickout.
                _bucketKickout.Running = false;
            }
        }

        public void FloatingModeEnabled(bool enabled)
        {
            _floatingMode = enabled;
        }

        public bool IsFloatingModeEnabled()
        {
            return _floatingMode;
        }

        public void SetKickoutBoomButtonActive(bool active)
        {
            _boomKickout.ButtonActive = active;
        }

        public void SaveKickoutBoomPos()
        {
            _boomKickout.SavedPosition = BoomPrismatic.GetCurrentAngle();
        }

        /// <summary>
        /// With the boom button armed, this drives to the saved position. Otherwise the same input
        /// turns floating mode on, and only FloatingModeEnabled(false) turns it off again.
        /// </summary>
        public void ActivateKickoutBoomTopOrFloatingMode()
        {
            if (_boomKickout.ButtonActive)
            {
                StartKickout(_boomKickout, _boomKickout.SavedPosition);
            }
            else
            {
                FloatingModeEnabled(true);
            }
        }

        public void ActivateKickoutBoomBottomMode()
        {
            // Targets the lower limit of the boom joint's range controller, whether or not a
            // position was saved.
            StartKickout(_boomKickout, BoomPrismatic.GetController<RangeController>().Range.Min);
        }

        public void SetKickoutBucketButtonActive(bool active)
        {
            _bucketKickout.ButtonActive = active;
        }

        public void SaveKickoutBucketPos()
        {
            _bucketKickout.SavedPosition = BucketPrismatic.GetCurrentAngle();
        }

        public void ActivateKickoutBucketTopOrFloatingMode()
        {
            if (_bucketKickout.ButtonActive)
            {
                StartKickout(_bucketKickout, _bucketKickout.SavedPosition);
            }
            else
            {
                // The bucket's top input also enables floating mode, which SetConstraintsSpeed
                // applies to the boom joint only.
                FloatingModeEnabled(true);
            }
        }

        public void ActivateKickoutBucketBottomMode()
        {
            StartKickout(_bucketKickout, BucketPrismatic.GetController<RangeController>().Range.Min);
        }

        private void StartKickout(Kickout kickout, float target)
        {
            kickout.Target = target;
            kickout.Running = true;
        }

        protected override void SetConstraintsSpeed()
        {
            // Kickout speeds are computed before base runs, so the base sees them in place of the
            // raw joystick values.
            NormalizedBoomSpeedCmd = KickoutCommand(_boomKickout, BoomPrismatic, _boomCmd);
            NormalizedBucketSpeedCmd = KickoutCommand(_bucketKickout, BucketPrismatic, _bucketCmd);
            base.SetConstraintsSpeed();
            // Checked after base, on the final boom command: with floating on and no boom command,
            // the boom joint is released instead of being held.
            if (_floatingMode && !HasValue(NormalizedBoomSpeedCmd))
            {
                Release(BoomPrismatic);
            }
        }

        // The manual command, or full speed toward a running kickout's target until it is reached
        private float KickoutCommand(Kickout kickout, Constraint joint, float command)
        {
            // The !joint test uses Unity's object truth check, so a missing or destroyed
            // constraint falls back to the manual command.
            if (!kickout.Running || !joint)
            {
                return command;
            }
            // Example: with a target of 0.40 and a current value of 0.30, the distance is 0.10.
            // That is above the default 0.01 tolerance, so the command is Mathf.Sign(0.10) = 1. At
            // 0.395 the distance of 0.005 ends the kickout and returns 0.
            float distance = kickout.Target - joint.GetCurrentAngle();
            if (Mathf.Abs(distance) <= kickoutTolerance)
            {
                kickout.Running = false;
                return 0;
            }
            return Mathf.Sign(distance);
        }
    }
}
