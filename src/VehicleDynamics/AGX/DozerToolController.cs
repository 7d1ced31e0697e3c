using AGXUnity;
using UnityEngine;

namespace VehicleDynamics.AGX
{
    /// <summary>
    /// A dozer's tool: how high it is lifted (degrees of its lift hinge) and whether it digs, which it does while the
    /// vehicle drives forward with the tool in contact with the terrain (under its contact tag).
    /// </summary>
    public abstract class DozerToolController : MachineryAGXController
    {
        [SerializeField] private Constraint liftHinge;

        private AGXCollisionWithTerrain collisionWithTerrain;

        protected abstract string ContactTag { get; }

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
