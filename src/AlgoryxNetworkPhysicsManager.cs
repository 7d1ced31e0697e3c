/*
 * Marks a GameObject as a physics piece when it carries a `VPPIntegration` or
 * `AlgoryxInternalInterfaces` component. Physics configuration is passed to the base manager
 * unchanged.
 */
using UnityEngine;
using UnityEngine.Networking;
using VehicleDynamics.AGX;

public class AlgoryxNetworkPhysicsManager : NetworkPhysicsManager
{
    protected override void DoPhysicsConfiguration(GameObject remotePhysicsGo)
    {
        base.DoPhysicsConfiguration(remotePhysicsGo);
    }

    protected override bool IsPhysicsPiece(GameObject go)
    {
        return ObjectUtil.IsNotNull(go.GetComponent<VPPIntegration>()) || ObjectUtil.IsNotNull(go.GetComponent<AlgoryxInternalInterfaces>());
    }
}
