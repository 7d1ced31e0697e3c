using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

/// <summary>
/// Readies the spawned copies of networked objects at the first physics step after their spawn: gives each copy that has
/// none its net parts (NetAuthorityBehaviour.AddBehaviours), and configures each physics piece of each remote copy (a
/// client copy without authority); the copy with authority keeps its physics.
/// </summary>
public class NetworkPhysicsManager : MonoBehaviour, IInitializable
{
    private readonly HashSet<NetworkIdentity> _configured = new HashSet<NetworkIdentity>();

    public void Initialize()
    {
        _configured.Clear();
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
