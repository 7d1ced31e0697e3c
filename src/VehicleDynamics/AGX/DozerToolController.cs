/*
 * Reports the lift hinge's angle and whether the tool digs, but drives no joint, because its
 * speed, lock and reset hooks do nothing. The drive train is supplied by InjectDependencies and
 * the terrain contact component by Init, and IsDigging needs both.
 */
using AGXUnity;
using UnityEngine;

namespace VehicleDynamics.AGX
{
    /// <summary>A dozer's tool: how high it is lifted and whether it digs.</summary>
    public abstract class DozerToolController : MachineryAGXController
    {
        [SerializeField] private Constraint liftHinge;

        private AGXCollisionWithTerrain collisionWithTerrain;

        protected abstract string ContactTag { get; }

        /// <summary>
        /// Gives the hinge angle in degrees with the sign flipped; for example, a hinge at -0.5 rad
        /// reads about 28.6. Returns 0 when no hinge is assigned.
        /// </summary>
        public float LiftValue
        {
            get { return -GetHingeDegrees(liftHinge); }
        }

        protected bool IsDigging
        {
            get { return _driveTrain.IsGoingForward() && collisionWithTerrain.ContactHasTag(ContactTag); }
        }

        public override void Init()
        {
            base.Init();
            collisionWithTerrain = GetComponent<AGXCollisionWithTerrain>();
        }

        protected override void InitializeConstraintsReferences()
        {
            // Only marks the controller as initialized, so the base setup runs once and OnUpdate
            // may call SetConstraintsSpeed.
            _init = true;
        }

        protected override void LockConstraints()
        {
        }

        protected override void SetConstraintsSpeed()
        {
        }

        protected override void ControllerConstraintsReset()
        {
        }
    }
}
