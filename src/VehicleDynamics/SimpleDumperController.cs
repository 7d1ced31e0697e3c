using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>The dumper's bed without physics: a transform tilted about its x axis.</summary>
    public class SimpleDumperController : MonoBehaviour
    {
        [SerializeField] private Transform bucket;
        [SerializeField] private float maxBucketAngle = 50f;

        /// <summary>How far the bed is tilted: 0 lowered, 1 at its largest angle.</summary>
        public float GetNormalizedBucketAngle()
        {
            return Mathf.Clamp01(Mathf.Abs(Mathf.DeltaAngle(0, bucket.localEulerAngles.x)) / maxBucketAngle);
        }
    }
}
