using UnityEngine;
using AGXUnity;

[RequireComponent(typeof(RigidBody))]
public class CenterOfMassAGX : ScriptComponent
{
    public GameObject comPosition;

    private RigidBody rb;
    private agx.Frame frameCoM;

    protected override bool Initialize()
    {
        rb = GetComponent<RigidBody>();
        rb.GetInitialized<RigidBody>();

        frameCoM = rb.Native.getCmFrame();

        rb.Native.setCmPosition(new agx.Vec3(comPosition.transform.position.x, comPosition.transform.position.y, comPosition.transform.position.z));

        return base.Initialize();
    }
}
