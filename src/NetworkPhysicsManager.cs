using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

/// <summary>Readies the spawned copies of networked objects: their net parts, and no physics on the remote copies.</summary>
public class NetworkPhysicsManager : MonoBehaviour, IInitializable
{
    private readonly HashSet<NetworkIdentity> _configured = new HashSet<NetworkIdentity>();

    public void Initialize()
    {
    }

    private void FixedUpdate()
    {
        foreach (NetworkIdentity copy in FindObjectsOfType<NetworkIdentity>())
        {
            if (!(copy.isServer || copy.isClient) || !_configured.Add(copy))
            {
                continue;
            }
            // A spawned copy that the vehicle factory has not given its net parts gets them here
            if (copy.GetComponent<NetAuthorityBehaviour>() == null)
            {
                NetAuthorityBehaviour.AddBehaviours(copy.gameObject);
            }
            if (!copy.isClient || copy.hasAuthority)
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
