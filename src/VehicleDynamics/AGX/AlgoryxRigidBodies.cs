using AGXUnity;
using UnityEngine;

namespace VehicleDynamics.AGX
{
    /// <summary>An object's AGX bodies; on a remote copy they follow the network, in a replay the recording, not the solver.</summary>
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
