/*
 * Replays positions and rotations for the transforms listed on a MultipleTransformsDescriptor.
 * LoadData reads the recorded transform count, then time and frame pairs until a time of -1. Play
 * copies frame entry i onto transform i for each of the first length entries.
 */
using System.Collections.Generic;
using System.IO;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayMultipleTransformsPlayer : ReplayBasePlayer<ReplayMultipleTransformData>
    {
        /// <summary>
        /// Must list the transforms in the same order the recorder used and hold at least length
        /// entries, because Play indexes both by position.
        /// </summary>
        private List<Transform> transforms = new List<Transform>();
        private int length;

        public override void InitPlayer()
        {
            foreach (var childTransform in GetComponent<MultipleTransformsDescriptor>().transforms)
            {
                this.transforms.Add(childTransform);
            }
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
            length = reader.ReadInt16();
        }

        public override void Play(int index)
        {
            var data = RecordData.Get(index);

            for(int i=0;i<length;++i)
            {
                transforms[i].position = data.Transforms[i].Position;
                // Rotation is applied as world-space Euler angles.
                transforms[i].eulerAngles = data.Transforms[i].Rotation;
            }
        }

        public override void LoadData(BinaryReader reader, int lastIndex)
        {
            LoadDefaultData(reader);

            for (int time = reader.ReadInt32(); time != -1; time = reader.ReadInt32())
            {
                var data = new ReplayMultipleTransformData(length);
                data.Read(reader);
                RecordData.Add(time, data);
            }
            RecordData.FinishTimeline(lastIndex);
        }

        protected override void DoDestroy()
        {
            this.transforms.Clear();
            this.transforms = null;
        }
    }
}
