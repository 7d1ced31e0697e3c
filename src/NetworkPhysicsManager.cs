using UnityEngine;
using Zenject;

/// <summary>
/// Configures the physics of the remote copies of networked objects. Its remote-physics work is not part of this
/// program yet: the hooks below are what subclasses (AlgoryxNetworkPhysicsManager) override.
/// </summary>
public class NetworkPhysicsManager : MonoBehaviour, IInitializable
{
    public void Initialize()
    {
    }

    protected virtual void DoPhysicsConfiguration(GameObject remotePhysicsGo)
    {
    }

    protected virtual bool IsPhysicsPiece(GameObject go)
    {
        return false;
    }
}
