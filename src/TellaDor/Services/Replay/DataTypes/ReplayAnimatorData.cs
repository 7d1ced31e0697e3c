/*
 * Stores one animator sample, a velocity and a playing flag, and writes them as a 4-byte float
 * followed by a 1-byte bool; Read expects exactly that order.
 */
using System.IO;
using Preconditions;
using UnityEngine;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayAnimatorData : ReplayBaseData
    {
        /// <summary>
        /// The setter is private, so values come only from the constructor or from Read.
        /// </summary>
        public float Velocity
        {
            get;
            private set;
        }
        
        public bool IsPlaying
        {
            get;
            private set;
        }
        
        public ReplayAnimatorData(){}
        public ReplayAnimatorData(float velocity, bool isPlaying)
        {
            Velocity = velocity;
            IsPlaying = isPlaying;
        }
        public override void Read(BinaryReader reader)
        {
            Velocity = reader.ReadSingle();
            IsPlaying = reader.ReadBoolean();
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(Velocity);
            writer.Write(IsPlaying);
        }

        public override bool Equals(object obj)
        {
            var data = obj as ReplayAnimatorData;

            // Velocity is compared through the tolerance helper, so tiny float drift does not
            // count as a change. The playing flag must match exactly.
            if (!MathUtils.AreEquals(Velocity, data.Velocity))
            {
                return false;
            }
            
            if (IsPlaying != data.IsPlaying)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Clear()
        {
        }
    }
}
