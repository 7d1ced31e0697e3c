/*
 * At start, switches the rigid body to kinematic control. Each physics step it then moves the body
 * to `Target`'s pose over one fixed timestep.
 */
using AGXUnity;
using AGXUnity.Utils;
using UnityEngine;

public class KinematicRBFollowAGX : MonoBehaviour
{
    public Transform Target;


    private RigidBody _rigidBody;


    void Start()
    {
        _rigidBody = GetComponent<RigidBody>();
        _rigidBody.MotionControl = agx.RigidBody.MotionControl.KINEMATICS;
    }

    void FixedUpdate()
    {
        _rigidBody.Native.moveTo(Target.position.ToHandedVec3(), Target.rotation.ToHandedQuat(), Time.fixedDeltaTime);
    }
}
