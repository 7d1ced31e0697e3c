/*
 * SetConstraintsSpeed applies the three public speed commands on every update. Each joint is
 * either driven at command × its mod × RPMmod or locked where it stands. Every method skips joints
 * that are not assigned.
 */
using AGXUnity;
using UnityEngine;

namespace VehicleDynamics.AGX
{
    /// <summary>The wheel loader's tools: the boom and bucket cylinders and the steering articulation, driven by speed commands.</summary>
    public class WheelLoaderController : MachineryAGXController, IWheelLoaderAGX
    {
        [SerializeField] protected Constraint BoomPrismatic;
        [SerializeField] protected Constraint BucketPrismatic;
        [SerializeField] protected Constraint SteerHinge;
        [SerializeField] private float boomMod = 0.5f;
        [SerializeField] private float bucketMod = 0.5f;
        [SerializeField] private float steerMod = 0.5f;

        public float NormalizedBoomSpeedCmd { get; set; }
        public float NormalizedBucketSpeedCmd { get; set; }
        public float NormalizedSteerSpeedCmd { get; set; }

        protected override void InitializeConstraintsReferences()
        {
            // The joints are serialized, so there is nothing to look up. Setting _init lets
            // LockConstraints run next and enables driving.
            _init = true;
        }

        protected override void LockConstraints()
        {
            Lock(BoomPrismatic);
            Lock(BucketPrismatic);
            Lock(SteerHinge);
        }

        protected override void SetConstraintsSpeed()
        {
            Drive(BoomPrismatic, NormalizedBoomSpeedCmd, boomMod);
            Drive(BucketPrismatic, NormalizedBucketSpeedCmd, bucketMod);
            Drive(SteerHinge, NormalizedSteerSpeedCmd, steerMod);
        }

        protected override void ControllerConstraintsReset()
        {
            // Clears the speed and the lock on each assigned joint, leaving all three free.
            foreach (Constraint joint in new[] { BoomPrismatic, BucketPrismatic, SteerHinge })
            {
                if (joint)
                {
                    ResetConstraint(joint, GetTargetSpeedController(joint), GetLockController(joint));
                }
            }
        }

        // Drives the joint by the command, or holds it when there is none or it is at the end of its range
        protected void Drive(Constraint joint, float command, float mod)
        {
            if (!joint)
            {
                return;
            }
            // Null when the joint has no range controller, which removes the end-of-range checks.
            RangeController range = joint.GetController<RangeController>();
            // Example: a command of 0.8 with the boom at its maximum is blocked and the joint
            // locks. A command of -0.8 there passes and drives the boom back toward its minimum.
            if (HasValue(command) && !IsConstraintOnMaxRange(joint, command, range) && !IsConstraintOnMinRange(joint, command, range))
            {
                // The lock is released before driving; otherwise it would hold the joint against
                // the target speed.
                GetLockController(joint).Enable = false;
                // Example: 0.8 × boomMod 0.5 × RPMmod 1.5 = 0.6, reached gradually by the base
                // ramp.
                SetPrismaticSpeed(null, GetTargetSpeedController(joint), command, mod, RPMmod);
            }
            else
            {
                Lock(joint);
            }
        }

        protected void Lock(Constraint joint)
        {
            // Skipped while the joint is already locked, so the hold keeps the position captured
            // when it began instead of re-reading it on every update.
            if (joint && !GetLockController(joint).Enable)
            {
                LockConstraint(joint, GetTargetSpeedController(joint), GetLockController(joint));
            }
        }

        // Lets the joint follow the load: neither driven nor held
        protected void Release(Constraint joint)
        {
            if (joint)
            {
                GetTargetSpeedController(joint).Enable = false;
                GetLockController(joint).Enable = false;
            }
        }
    }
}
