/*
 * Replays the dumper bucket by applying only the recorded Euler rotation to the bucket transform;
 * there is no default data to read.
 */
using System.IO;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayDumperBucketRotationPlayer : ReplayBasePlayer<ReplayTransformData>
    {
        private Transform bucketTransform;

        public override void InitPlayer()
        {
            bucketTransform = GetComponent<DumperVPPDescriptor>().BucketTransform;
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
            //This does not have any default data
        }

        public override void Play(int index)
        {
            ReplayTransformData data = RecordData.Get(index);
            // A frame with NaN in any rotation component is skipped, leaving the bucket at its
            // previous rotation.
            bool valuesAreValid = !float.IsNaN(data.Rotation.x) && !float.IsNaN(data.Rotation.y) &&
                                  !float.IsNaN(data.Rotation.z);
            
            if (valuesAreValid)
            {
                bucketTransform.eulerAngles = data.Rotation;
            }
        }
    }
}
