/*
 * Base for networked parts that attach themselves to a networked object. AddBehaviours adds an
 * instance of every concrete subclass, keeps those that accept the object and configures them.
 * When the object is already a client or holds authority, it runs the start hooks that spawning
 * would have run. On a client start NetStart runs, and with authority NetUpdate repeats sendRate
 * times a second while authority lasts.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public abstract class NetAuthorityBehaviour : NetworkBehaviour
{
    /// <summary>
    /// Computed once, when the type is first used, by scanning this assembly for non-abstract
    /// subclasses; subclasses in other assemblies are not included.
    /// </summary>
    private static readonly Type[] Behaviours = typeof(NetAuthorityBehaviour).Assembly.GetTypes()
        .Where(type => type.IsSubclassOf(typeof(NetAuthorityBehaviour)) && !type.IsAbstract).ToArray();

    // Sends a second; 0 sends nothing
    protected int sendRate;
    protected bool authorized;

    protected abstract bool ShouldAddBehaviour();
    protected abstract void AddBehaviourToGameObject();
    protected abstract void DefaultConfiguration();

    protected virtual void NetStart()
    {
    }

    protected virtual void NetUpdate()
    {
    }

    public static void AddBehaviours(GameObject networkedObject)
    {
        // The object must carry a NetworkIdentity, because its flags are read for every part that
        // is kept.
        NetworkIdentity identity = networkedObject.GetComponent<NetworkIdentity>();
        foreach (Type type in Behaviours)
        {
            NetAuthorityBehaviour behaviour = (NetAuthorityBehaviour)networkedObject.AddComponent(type);
            if (!behaviour.ShouldAddBehaviour())
            {
                // Destroyed at once, so a declined part never stays on the object or receives
                // Unity callbacks.
                DestroyImmediate(behaviour);
                continue;
            }
            behaviour.AddBehaviourToGameObject();
            behaviour.DefaultConfiguration();
            // A copy already spawned starts the part as its spawn would have
            if (identity.isClient)
            {
                behaviour.PreStartClient();
                behaviour.OnStartClient();
            }
            if (identity.hasAuthority)
            {
                behaviour.OnStartAuthority();
            }
        }
    }

    public override void OnStartClient()
    {
        authorized = true;
        NetStart();
    }

    public override void OnStartAuthority()
    {
        if (sendRate > 0)
        {
            // A sendRate of 10 gives a first call after 0.1 s and then one every 0.1 s; 0 or less
            // schedules nothing.
            InvokeRepeating(nameof(SendUpdate), 1f / sendRate, 1f / sendRate);
        }
    }

    private void SendUpdate()
    {
        // The repeating call keeps running after authority is lost, so this check stops updates
        // once it is gone.
        if (hasAuthority)
        {
            NetUpdate();
        }
    }
}
