using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

/// <summary>
/// Switches off the physics of the remote copies of networked objects: once each remote copy (a client copy without
/// authority) is spawned, each of its physics pieces is configured; the copy with authority keeps its physics.
/// </summary>
public class NetworkPhysicsManager : MonoBehaviour, IInitializable
{
    private readonly HashSet<NetworkIdentity> _configured = new HashSet<NetworkIdentity>();

    public void Initialize()
    {
        _configured.Clear();
    }

    private void Update()
    {
        foreach (NetworkIdentity copy in FindObjectsOfType<NetworkIdentity>())
        {
            if (!copy.isClient || copy.hasAuthority || !_configured.Add(copy))
            {
                continue;
            }
            foreach (Transform part in copy.GetComponentsInChildren<Transform>(true))
            {
                if (IsPhysicsPiece(part.gameObject))
                {
                    DoPhysicsConfiguration(part.gameObject);
                }
            }
        }
    }

    // A remote copy's physics piece is not simulated here
    protected virtual void DoPhysicsConfiguration(GameObject remotePhysicsGo)
    {
        remotePhysicsGo.SetActive(false);
    }

    protected virtual bool IsPhysicsPiece(GameObject go)
    {
        return false;
    }
}
