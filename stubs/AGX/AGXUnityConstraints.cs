// Stand-in for AGXUnity's constraints and their controllers: components that keep what is set on them. The joint's
// angle and speed are the solver's: the host sets them on Native.
using System.Linq;
using UnityEngine;

namespace AGXUnity
{
    public enum ConstraintType { Hinge, Prismatic, CylindricalJoint }

    public class RangeReal
    {
        public float Min = float.NegativeInfinity;
        public float Max = float.PositiveInfinity;

        public RangeReal() { }
        public RangeReal(float min, float max) { Min = min; Max = max; }
    }

    public class ElementaryConstraint : MonoBehaviour
    {
        public bool Enable { get; set; }
        public Constraint.ControllerType ControllerType { get; set; }
    }

    public class ElementaryConstraintController : ElementaryConstraint { }

    public class TargetSpeedController : ElementaryConstraintController
    {
        public float Speed { get; set; }
        public bool LockAtZeroSpeed { get; set; }
    }

    public class LockController : ElementaryConstraintController
    {
        public float Position { get; set; }
    }

    public class RangeController : ElementaryConstraintController
    {
        public RangeReal Range { get; set; } = new RangeReal();
    }

    public class Constraint : ScriptComponent
    {
        public enum ControllerType { Primary, Translational, Rotational }

        private agx.Constraint _native;

        public ConstraintType Type { get; private set; }
        public agx.Constraint Native { get { return _native; } }

        /// <summary>Adds a constraint of a type to a GameObject with its controllers (disabled), as the editor would.</summary>
        public static Constraint Create(GameObject gameObject, ConstraintType type)
        {
            var constraint = gameObject.AddComponent<Constraint>();
            constraint.Type = type;
            constraint._native = type == ConstraintType.Hinge ? new agx.Hinge() : type == ConstraintType.Prismatic ? (agx.Constraint)new agx.Prismatic() : new agx.CylindricalJoint();
            var kinds = type == ConstraintType.CylindricalJoint ? new[] { ControllerType.Translational, ControllerType.Rotational } : new[] { ControllerType.Primary };
            foreach (var kind in kinds)
            {
                gameObject.AddComponent<TargetSpeedController>().ControllerType = kind;
                gameObject.AddComponent<LockController>().ControllerType = kind;
                gameObject.AddComponent<RangeController>().ControllerType = kind;
            }
            return constraint;
        }

        public T GetController<T>(ControllerType controllerType = ControllerType.Primary) where T : ElementaryConstraintController
        {
            return GetComponents<T>().FirstOrDefault(c => controllerType == ControllerType.Primary || c.ControllerType == controllerType);
        }

        /// <summary>
        /// Both ignore the controller type, so a cylindrical joint's translational and rotational
        /// controllers read the same value; in AGXUnity the type selects that coordinate.
        /// </summary>
        public float GetCurrentAngle(ControllerType controllerType = ControllerType.Primary) { return (float)_native.getAngle(); }
        public float GetCurrentSpeed(ControllerType controllerType = ControllerType.Primary) { return (float)_native.getCurrentSpeed(); }
    }

    public class CollisionGroupEntry
    {
        public string Tag { get; set; }
    }

    public class CollisionGroups : ScriptComponent
    {
        public System.Collections.Generic.List<CollisionGroupEntry> Groups { get; } = new System.Collections.Generic.List<CollisionGroupEntry>();
    }
}

namespace agx
{
    public class Constraint
    {
        /// <summary>Set by the host: what the solver would compute (radians, or metres for a prismatic).</summary>
        public double Angle { get; set; }
        public double CurrentSpeed { get; set; }

        public double getAngle() { return Angle; }
        public double getCurrentSpeed() { return CurrentSpeed; }
        public Hinge asHinge() { return this as Hinge; }
        public Prismatic asPrismatic() { return this as Prismatic; }
    }

    public class Hinge : Constraint
    {
        private readonly Motor1D _motor = new Motor1D();

        public Hinge() { }
        public Hinge(RigidBody body, Frame frame) { Body = body; Frame = frame; }

        public RigidBody Body { get; private set; }
        public Frame Frame { get; private set; }
        public Motor1D getMotor1D() { return _motor; }
    }

    public class Prismatic : Constraint { }
    public class CylindricalJoint : Constraint { }

    public static class agxSWIG
    {
        public static double radiansToDegrees(double radians) { return radians * 180.0 / System.Math.PI; }
    }
}
