/*
 * Switches every AGX rigid body beneath this object, inactive ones included, to kinematic motion
 * control, so forces and contacts no longer move them. The replay entry point applies the same
 * setting.
 */
using AGXUnity;
using UnityEngine;

namespace VehicleDynamics.AGX
{
    public class AlgoryxRigidBodies : MonoBehaviour
    {
        public void SetNetPhysics()
        {
            foreach (AGXUnity.RigidBody body in GetComponentsInChildren<AGXUnity.RigidBody>(true))
            {
                body.MotionControl = agx.RigidBody.MotionControl.KINEMATICS;
            }
        }

        public void SetReplayAGXPhysics()
        {
            SetNetPhysics();
        }
    }
}
