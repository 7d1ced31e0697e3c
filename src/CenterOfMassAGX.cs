/*
 * On initialization, moves the native body's centre of mass to `comPosition`'s world position,
 * converted to AGX handedness.
 */
using UnityEngine;
using AGXUnity;
using AGXUnity.Utils;

[RequireComponent(typeof(RigidBody))]
public class CenterOfMassAGX : ScriptComponent
{
    public GameObject comPosition;

    private RigidBody rb;
    private agx.Frame frameCoM;

    protected override bool Initialize()
    {
        rb = GetComponent<RigidBody>();
        // Makes sure the native body exists before `Native` is used below.
        rb.GetInitialized<RigidBody>();

        frameCoM = rb.Native.getCmFrame();

        rb.Native.setCmPosition(comPosition.transform.position.ToHandedVec3());

        return base.Initialize();
    }
}
