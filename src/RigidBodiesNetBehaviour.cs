/*
 * Once the base class reports `authorized`, runs a one-time check. A peer without authority
 * switches its `AlgoryxRigidBodies` to network physics, and later `Update` calls return
 * immediately. The behaviour is added only where that component exists, and `sendRate` is zero.
 */
using UnityEngine;
using UnityEngine.Networking;
using VehicleDynamics.AGX;

public class RigidBodiesNetBehaviour : NetAuthorityBehaviour
{
    private AlgoryxRigidBodies algoryxRigidBodies;

    private bool initialized = false;

    private void Update()
    {
        if (initialized)
        {
            return;
        }

        if (!authorized)
        {
            return;
        }

        // Latched before the authority check, so the authority also stops checking after this
        // first pass.
        initialized = true;

        if (hasAuthority)
        {
            return;
        }

        SetAGXPhysics(false);
    }

    private void SetAGXPhysics(bool state)
    {
        if (ObjectUtil.IsNull(algoryxRigidBodies))
        {
            algoryxRigidBodies = GetComponent<AlgoryxRigidBodies>();
        }

        algoryxRigidBodies.SetNetPhysics();
    }

    protected override void AddBehaviourToGameObject()
    {
    }

    protected override bool ShouldAddBehaviour()
    {
        // Caches the component found here, so `SetAGXPhysics` normally skips the second lookup.
        algoryxRigidBodies = GetComponent<AlgoryxRigidBodies>();
        return ObjectUtil.IsNotNull(algoryxRigidBodies);
    }

    protected override void DefaultConfiguration()
    {
        sendRate = 0;
    }
}
