/*
 * Replay sample for a single float. It is the only sample type shown that overrides Interpolate to
 * blend between two recorded frames.
 */
using System.IO;
using Preconditions;
using UnityEngine;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayFloatData : ReplayBaseData
    {
        public float Value;

        public ReplayFloatData()
        {
        }

        public ReplayFloatData(float value)
        {
            Value = value;
        }

        public override void Read(BinaryReader reader)
        {
            Value = reader.ReadSingle();
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(Value);
        }

        public override bool Equals(object obj)
        {
            // Compared through the tolerance helper, so near-equal values count as unchanged.
            return MathUtils.AreEquals((obj as ReplayFloatData).Value, Value);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override ReplayBaseData Interpolate(ReplayBaseData baseData, ReplayBaseData nextData, float time, int frameDistance)
        {
            // When the frames are more than interpolationLimit apart (121 or more with the default
            // of 120), there is no blending and the earlier sample is returned.
            if (frameDistance > interpolationLimit)
            {
                return base.Interpolate(baseData, nextData, time, frameDistance);
            }
            var baseFloatData = baseData as ReplayFloatData;
            var nextFloatData = nextData as ReplayFloatData;
            // Mathf.Lerp clamps time to 0..1, so with values 2 and 6 a time of 0.25 gives 3. A new
            // instance is returned and neither input is modified.
            return new ReplayFloatData(Mathf.Lerp(baseFloatData.Value, nextFloatData.Value, time));
        }

        public override void Clear()
        {
        }
    }
}
