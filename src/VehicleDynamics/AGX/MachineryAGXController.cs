/*
 * A subclass supplies the four constraint hooks. InitializeController runs them once, from Init or
 * from Start in a test scene: it sets up references, then locks the joints. Each OnUpdate
 * recomputes RPMmod from the engine rpm. Once _init and controllerEnabled are both set, it lets
 * the subclass drive joints through SetSpeed, which ramps target speeds, or hold them through
 * LockConstraint.
 */
using AGXUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.AGX
{
    /// <summary>Base of the machines' tool controllers: drives AGX joints by target speed, locks them and keeps them in their ranges.</summary>
    public abstract class MachineryAGXController : BaseVehicleComponent
    {
        [SerializeField] protected float idleRPM = 700f;
        // Largest change of a joint's target speed per second
        [SerializeField] protected float maxAcceleration = 10f;

        protected bool isTestScene;
        /// <summary>
        /// Set by the subclass's InitializeConstraintsReferences. It stops InitializeController
        /// from running twice and gates SetConstraintsSpeed.
        /// </summary>
        protected bool _init;
        /// <summary>
        /// Set only by Init, so a controller set up by Start in a test scene is not driven until
        /// Init runs.
        /// </summary>
        protected bool controllerEnabled;
        /// <summary>
        /// Ratio of engine rpm to idleRPM that scales every joint speed; it stays 1 while there is
        /// no drive train.
        /// </summary>
        protected float RPMmod = 1f;
        protected DriveTrainController _driveTrain;

        // In a test scene (no vehicle container) the controller starts itself
        protected virtual void Start()
        {
            // Any active scene whose name contains test_scene counts.
            isTestScene = SceneManager.GetActiveScene().name.Contains("test_scene");
            if (isTestScene)
            {
                InitializeController();
            }
        }

        public override void InjectDependencies(IContainer container)
        {
            // May be null; OnUpdate then leaves RPMmod unchanged.
            _driveTrain = container.GetVehicleComponent<DriveTrainController>();
        }

        public override void Init()
        {
            controllerEnabled = true;
            InitializeController();
        }

        public override void OnUpdate()
        {
            if (_driveTrain != null)
            {
                // Example: 1400 rpm over an idleRPM of 700 gives 2, which doubles joint speeds. An
                // engine not yet built reports 0 rpm, so RPMmod 0 pulls the target speeds toward
                // 0.
                RPMmod = _driveTrain.GetRPMCombustionEngineAGX() / idleRPM;
            }
            if (_init && controllerEnabled)
            {
                SetConstraintsSpeed();
            }
        }

        private void InitializeController()
        {
            // Start and Init may both call this; after the first setup sets _init, later calls
            // return here.
            if (_init)
            {
                return;
            }
            InitializeConstraintsReferences();
            // Locking comes after the references are set up, so each joint is held where it stands
            // until a command moves it.
            LockConstraints();
        }

        protected abstract void InitializeConstraintsReferences();
        protected abstract void LockConstraints();
        protected abstract void SetConstraintsSpeed();
        protected abstract void ControllerConstraintsReset();

        // Moves the current speed toward the desired one by at most maxAcceleration a physics step
        protected virtual float CalculateSpeed(float desiredSpeed, float currentSpeed, float maxAcceleration)
        {
            // Example: maxAcceleration 10 with a 0.02 s fixed step allows a change of 0.2 per
            // call, so going from 0 to 1 takes five calls. MoveTowards never overshoots the
            // target.
            return Mathf.MoveTowards(currentSpeed, desiredSpeed, maxAcceleration * Time.fixedDeltaTime);
        }

        protected TargetSpeedController GetTargetSpeedController(Constraint constraint)
        {
            return constraint.GetController<TargetSpeedController>();
        }

        protected LockController GetLockController(Constraint constraint)
        {
            return constraint.GetController<LockController>();
        }

        protected agx.Hinge InitializeNativeHinge(Constraint constraint)
        {
            return constraint.Native.asHinge();
        }

        protected agx.Prismatic InitializeNativePrismatic(Constraint constraint)
        {
            return constraint.Native.asPrismatic();
        }

        protected void SetHingeSpeed(agx.Hinge native, TargetSpeedController speedController, float value, float mod, float rpmMod)
        {
            // The target is value × mod × rpmMod, for example 1 × 0.5 × 2 = 1, and SetSpeed then
            // ramps toward it.
            SetSpeed(speedController, value * mod * rpmMod);
        }

        protected void SetPrismaticSpeed(agx.Prismatic native, TargetSpeedController speedController, float value, float mod, float rpmMod)
        {
            SetSpeed(speedController, value * mod * rpmMod);
        }

        private void SetSpeed(TargetSpeedController speedController, float desiredSpeed)
        {
            // A disabled controller counts as standing still, so a joint leaving a lock
            // accelerates from 0 instead of resuming a stale speed from before the lock.
            speedController.Speed = CalculateSpeed(desiredSpeed, speedController.Enable ? speedController.Speed : 0f, maxAcceleration);
            speedController.Enable = true;
        }

        // Holds the joint where it is
        protected void LockConstraint(Constraint constraint, TargetSpeedController speedController, LockController lockController)
        {
            // The speed controller is switched off first so it no longer competes with the lock.
            // The lock then takes the current position as its target.
            speedController.Enable = false;
            lockController.Position = constraint.GetCurrentAngle();
            lockController.Enable = true;
        }

        protected void ResetConstraint(Constraint constraint, TargetSpeedController speedController, LockController lockController)
        {
            // Clears the speed and both controllers, leaving the joint neither driven nor held; a
            // later SetSpeed then starts from 0.
            speedController.Speed = 0;
            speedController.Enable = false;
            lockController.Enable = false;
        }

        protected bool HasValue(float value)
        {
            // The comparison is exact, so any nonzero command, however small, counts as input.
            return value != 0f;
        }

        protected bool IsConstraintOnMaxRange(Constraint constraint, float command, RangeController rangeController)
        {
            // Blocks only commands that push further past the maximum; a negative command at the
            // maximum can still move the joint back. Without a range controller, nothing is
            // blocked.
            return rangeController != null && command > 0 && constraint.GetCurrentAngle() >= rangeController.Range.Max;
        }

        protected bool IsConstraintOnMinRange(Constraint constraint, float command, RangeController rangeController)
        {
            // Mirror of the maximum check, for negative commands at or below the minimum.
            return rangeController != null && command < 0 && constraint.GetCurrentAngle() <= rangeController.Range.Min;
        }

        protected bool IsConstraintInRange(Constraint constraint, RangeController rangeController)
        {
            // No range controller means no limits, so every position counts as in range.
            if (rangeController == null)
            {
                return true;
            }
            float angle = constraint.GetCurrentAngle();
            return angle >= rangeController.Range.Min && angle <= rangeController.Range.Max;
        }

        // Where the joint stands in its range, from 0 at the minimum to 1 at the maximum
        protected float GetNormalizedValue(Constraint constraint, RangeController rangeController)
        {
            // InverseLerp clamps the result: with a range of 0 to 2, a value of 0.5 gives 0.25 and
            // 3 gives 1. rangeController must not be null.
            return Mathf.InverseLerp(rangeController.Range.Min, rangeController.Range.Max, constraint.GetCurrentAngle());
        }

        protected float GetHingeDegrees(Constraint constraint)
        {
            // Converts the constraint's current value from radians to degrees; an unassigned
            // constraint gives 0.
            return constraint != null ? (float)agx.agxSWIG.radiansToDegrees(constraint.GetCurrentAngle()) : 0f;
        }
    }
}
