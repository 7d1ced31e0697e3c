/*
 * Forwards AGX contact events (impact, ongoing contact and separation) to the delegates passed to
 * the constructor. Nothing is forwarded until `CanInvokeCallback` is set true. While it is false,
 * and whenever either side of a contact has no rigid body, impact and contact return
 * `REMOVE_CONTACT`. A missing delegate also yields `REMOVE_CONTACT`; otherwise the delegate's
 * policy is returned.
 */
using System;
using agx;
using agxCollide;
using agxSDK;
using UnityEngine;
using static agxSDK.ContactEventListener;

public class CollisionListener : ContactEventListener
{
    private Func<double, GeometryContact, KeepContactPolicy> _impactCallback;
    private Func<double, GeometryPair, bool> _separationCallback;
    private Func<double, GeometryContact, KeepContactPolicy> _contactCallback;
    /// <summary>
    /// Defaults to false, so every event is rejected or ignored until a caller enables it.
    /// </summary>
    public bool CanInvokeCallback;

    public CollisionListener(
        Func<double,GeometryContact,KeepContactPolicy> impactCallback, 
        Func<double,GeometryPair,bool> separationCallback, 
        Func<double, GeometryContact, KeepContactPolicy> contactCallback)
    {
        _impactCallback = impactCallback;
        _separationCallback = separationCallback;
        _contactCallback = contactCallback;
    }

    /// <summary>
    /// Indices of the two sides of a geometry contact, passed to `rigidBody()`.
    /// </summary>
    private const int objectA = 0;
    private const int objectB = 1;

    public override KeepContactPolicy impact(double arg0, GeometryContact contactInfo)
    {
        // Contacts with static geometry, which has no rigid body, are always dropped here.
        if (contactInfo.rigidBody(objectA) is null || contactInfo.rigidBody(objectB) is null || !CanInvokeCallback)
        {
            return KeepContactPolicy.REMOVE_CONTACT;
        }

        return _impactCallback == null ? KeepContactPolicy.REMOVE_CONTACT : _impactCallback?.Invoke(arg0, contactInfo) ?? KeepContactPolicy.REMOVE_CONTACT;
    }

    public override KeepContactPolicy contact(double arg0, GeometryContact contactInfo)
    {
        if (contactInfo.rigidBody(objectA) is null || contactInfo.rigidBody(objectB) is null || !CanInvokeCallback)
        {
            return KeepContactPolicy.REMOVE_CONTACT;
        }

        return _contactCallback == null ? KeepContactPolicy.REMOVE_CONTACT : _contactCallback?.Invoke(arg0, contactInfo) ?? KeepContactPolicy.REMOVE_CONTACT;
    }

    public override void separation(double arg0, GeometryPair geometryPairInfo)
    {
        // Separation is gated only by the flag, not by the presence of rigid bodies.
        if (!CanInvokeCallback)
        {
            return;
        }
        _separationCallback?.Invoke(arg0, geometryPairInfo);
    }
}
