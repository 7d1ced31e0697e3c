using AGXUnity;
using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>The dumper's bed, tilted by its AGX hinge.</summary>
    public class DumperController : MonoBehaviour
    {
        [SerializeField] private Constraint bucketHinge;

        /// <summary>How far the bed is tilted: 0 lowered, 1 at the end of the hinge's range.</summary>
        public float GetNormalizedBucketAngle()
        {
            RangeReal range = bucketHinge.GetController<RangeController>().Range;
            return Mathf.InverseLerp(range.Min, range.Max, bucketHinge.GetCurrentAngle());
        }
    }
}
