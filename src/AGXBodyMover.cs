/*
 * Every physics step, copies the world pose of `_vehicle`, converted to AGX handedness, onto the
 * native body that owns the box collider. On destruction it destroys both referenced components.
 */
using AGXUnity;
using AGXUnity.Collide;
using AGXUnity.Utils;
using UnityEngine;

public class AGXBodyMover : MonoBehaviour
{
    [SerializeField] private RigidBody _rigidbody;

    [SerializeField] private Box _bucketBigCollider;

    [SerializeField] private Transform _vehicle;

    private void FixedUpdate()
    {
        Sync();
    }

    void Sync()
    {
        var pos = _vehicle.transform.position.ToHandedVec3();
        var rot = _vehicle.transform.rotation.ToHandedQuat();
        // The null-conditionals skip the copy while the box has no body or no native instance yet.
        _bucketBigCollider.RigidBody?.Native?.setPosition(pos);
        _bucketBigCollider.RigidBody?.Native?.setRotation(rot);
    }
    void OnDestroy()
    {
        Destroy(_rigidbody);
        Destroy(_bucketBigCollider);
    }
}
