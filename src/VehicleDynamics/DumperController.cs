/*
 * Reports where the bucket hinge stands in its range, clamped from 0 at the minimum to 1 at the
 * maximum. The hinge needs a range controller.
 */
using AGXUnity;
using UnityEngine;

namespace VehicleDynamics
{
    public class DumperController : MonoBehaviour
    {
        [SerializeField] private Constraint bucketHinge;

        public float GetNormalizedBucketAngle()
        {
            RangeReal range = bucketHinge.GetController<RangeController>().Range;
            return Mathf.InverseLerp(range.Min, range.Max, bucketHinge.GetCurrentAngle());
        }
    }
}
