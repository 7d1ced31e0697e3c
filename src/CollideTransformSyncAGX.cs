/*
 * In each `LateUpdate` after this transform has changed, pushes the shape's local pose to its
 * native geometry. When a parent rigid body exists, its mass properties are then recomputed to
 * match the moved shape.
 */
using AGXUnity;
using AGXUnity.Collide;
using AGXUnity.Utils;
using UnityEngine;

[RequireComponent(typeof(Shape))]
public class CollideTransformSyncAGX : MonoBehaviour
{

    Shape collide;
    RigidBody rb;

    void Awake()
    {
        collide = GetComponent<Shape>();
        rb = GetComponentInParent<RigidBody>();
    }

    void LateUpdate()
    {
        if (transform.hasChanged)
        {
            SyncNative();
            // Resetting the flag means only later changes trigger another sync.
            transform.hasChanged = false;
        }
    }

    void SyncNative()
    {

        collide.NativeGeometry.setLocalTransform(new agx.AffineMatrix4x4(collide.transform.localRotation.ToHandedQuat(), collide.transform.localPosition.ToHandedVec3()));
        if (rb != null)
        {
            rb.Native.updateMassProperties(7);
            // Refreshes the component's calculated mass values from the updated native body.
            rb.MassProperties.SetDefaultCalculated(rb.Native);
        }
    }

}
