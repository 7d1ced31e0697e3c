/*
 * Tracks which UnloadZoneContainer objects the user vehicle's colliders are inside, using trigger
 * callbacks on this object's collider. Entries are added on trigger enter and removed on exit, and
 * each change raises an event. Other components read the public list to pick a zone. The list is
 * cleared whenever the component is disabled or destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Collider))]
public class UnloadZoneChecker : MonoBehaviour
{
    public enum LoadZone
    {
        UnloadZone,
        LoadZone,
    }
    
    [SerializeField]
    
    public LoadZone loadZone;

    public event Action<UnloadZoneChecker> OnUnloadZoneEnter;
    public event Action<UnloadZoneChecker> OnUnloadZoneExit;

    private UnloadZoneContainer uZC;

    [SerializeField]
    public List<UnloadZoneContainer> _unloadZoneContainers = new List<UnloadZoneContainer>();

    private bool _isRespawn;
    private int _zoneCount = 0;
    private BoxCollider triggerEncapsulatedCollider;
    private SphereCollider triggerZoneCollider;
    
    void Start()
    {
        triggerEncapsulatedCollider = GetComponent<BoxCollider>();
        triggerZoneCollider = GetComponent<SphereCollider>();
        uZC = GetComponent<UnloadZoneContainer>();
    }
    
    /// <summary>
    /// Only colliders tagged Player on the P_UserVehicle layer count, and the container is looked
    /// up on the collider or its parents. The list holds each container once, but the enter event
    /// fires on every qualifying entry, repeats included.
    /// </summary>
    void OnTriggerEnter(Collider col)
    {
        if(col.tag == "Player" && col.gameObject.layer == LayerMask.NameToLayer("P_UserVehicle"))
        {
            uZC = col.GetComponentInParent<UnloadZoneContainer>();
            if (ObjectUtil.IsNotNull(uZC))
            {
                if (!_unloadZoneContainers.Contains(uZC))
                {
                    _unloadZoneContainers.Add(uZC);
                }
                    
                
                OnUnloadZoneEnter?.Invoke(this);
            }
        }
    }

    void OnTriggerStay(Collider col)
    {
    }
    /// <summary>
    /// The exit event fires only for containers still in the list, and subscribers receive null as
    /// the argument.
    /// </summary>
    void OnTriggerExit(Collider col)
    {
        if(col.tag == "Player" && col.gameObject.layer == LayerMask.NameToLayer("P_UserVehicle"))
        {
            uZC = col.GetComponentInParent<UnloadZoneContainer>();

            if (ObjectUtil.IsNotNull(uZC) && _unloadZoneContainers.Contains(uZC))
            {
                _unloadZoneContainers.Remove(uZC);
                OnUnloadZoneExit?.Invoke(null);
            }
        }
    }

    /// <summary>
    /// Uses the BoxCollider cached in Start. Bounds are axis-aligned boxes, so when both the min
    /// and max corners are inside, the whole box is inside.
    /// </summary>
    public bool IsColliderCompletelyInsideTrigger(Collider otherCollider)
    {
        Bounds triggerBounds = triggerEncapsulatedCollider.bounds;
        Bounds otherBounds = otherCollider.bounds;

        // Check if the bounds of the other collider are contained within the bounds of the trigger
        return triggerBounds.Contains(otherBounds.min) && triggerBounds.Contains(otherBounds.max);
    }

    void OnRespawn()
    {
        _unloadZoneContainers.Clear();
        _isRespawn = true;
    }
    
    void OnDestroy()
    {
        _unloadZoneContainers.Clear();
    }

    /// <summary>
    /// Disabling clears the list, so after re-enabling there are no zones until new enter callbacks
    /// arrive.
    /// </summary>
    void OnDisable()
    {
        OnRespawn();
    }
}
