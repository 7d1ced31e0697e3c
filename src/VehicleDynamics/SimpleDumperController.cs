/*
 * Normalizes the bucket's local x tilt in either direction: 340° becomes 20, which divided by
 * maxBucketAngle 50 gives 0.4, and the result is clamped to 1.
 */
using UnityEngine;

namespace VehicleDynamics
{
    public class SimpleDumperController : MonoBehaviour
    {
        [SerializeField] private Transform bucket;
        [SerializeField] private float maxBucketAngle = 50f;

        public float GetNormalizedBucketAngle()
        {
            return Mathf.Clamp01(Mathf.Abs(Mathf.DeltaAngle(0, bucket.localEulerAngles.x)) / maxBucketAngle);
        }
    }
}
