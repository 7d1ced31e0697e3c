// Stand-in for Unity's physics API: colliders' bounds, rigidbodies and joints keep what is set on them; raycasts hit the
// horizontal ground planes the host sets; trigger and collision messages are sent by the host (Host.Trigger, Host.Collide).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1;
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 centerOfMass { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public enum JointProjectionMode { None, PositionAndRotation }

    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public Vector3 connectedAnchor { get; set; }
        public bool enableCollision { get; set; }
        public bool enablePreprocessing { get; set; } = true;
        public float massScale { get; set; } = 1;
        public float connectedMassScale { get; set; } = 1;
    }

    public class CharacterJoint : Joint
    {
        public Vector3 swingAxis { get; set; } = Vector3.up;
        public SoftJointLimit swing1Limit { get; set; }
        public SoftJointLimit swing2Limit { get; set; }
        public SoftJointLimit lowTwistLimit { get; set; }
        public SoftJointLimit highTwistLimit { get; set; }
        public bool enableProjection { get; set; }
        public float projectionDistance { get; set; }
        public float projectionAngle { get; set; }
    }

    public class ConfigurableJoint : Joint
    {
        public JointProjectionMode projectionMode { get; set; }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 origin;
        public Vector3 direction;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        private static readonly List<(float height, int layer, Collider collider)> groundPlanes = new List<(float, int, Collider)>();

        static Physics() { Host.Cleared += () => groundPlanes.Clear(); }

        /// <summary>The host: a horizontal ground at a height, on a layer, that the hits report as the collider.</summary>
        public static void AddGroundPlane(float height, int layer, Collider collider = null) { groundPlanes.Add((height, layer, collider)); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // On a miss hitInfo keeps distance Infinity and a null collider, unlike Unity, which
            // leaves hitInfo at its default with distance 0.
            hitInfo = new RaycastHit { distance = Mathf.Infinity };
            foreach (var plane in groundPlanes)
            {
                if ((layerMask & (1 << plane.layer)) == 0 || ray.direction.y >= 0 || ray.origin.y < plane.height) continue;
                float distance = (plane.height - ray.origin.y) / ray.direction.y;
                if (distance <= maxDistance && distance < hitInfo.distance)
                    hitInfo = new RaycastHit { distance = distance, point = ray.origin + ray.direction * distance, normal = Vector3.up, collider = plane.collider };
            }
            return hitInfo.distance < Mathf.Infinity;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
    }
}
