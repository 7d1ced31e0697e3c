/*
 * Replays dolly positions and rotations saved by the dolly recorder. LoadDefaultData reads the
 * Int16 transform count that the recorder writes as default data. LoadData reads Int32 index and
 * record pairs until -1, and Play copies each stored position and Euler rotation onto the dolly at
 * the same list index.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayDolliesPlayer : ReplayBasePlayer<ReplayMultipleTransformData>
    {
        private List<Transform> dollies = new List<Transform>();
        private int _length;

        public override void InitPlayer()
        {
            // The order must match the recorder's Init, because records are matched to dollies by
            // their position in the list.
            foreach (var dolly in GetComponent<DollyDescriptor>().Dollies)
            {
                dollies.Add(dolly);
            }
        }

        public override void Play(int index)
        {
            ReplayMultipleTransformData data = RecordData.Get(index);

            // Loops over the recorded count, not the list size, so the descriptor must still list
            // at least that many dollies.
            for (int i = 0; i < _length; i++)
            {
                dollies[i].position = data.Transforms[i].Position;
                dollies[i].eulerAngles = data.Transforms[i].Rotation;
            }
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
            _length = reader.ReadInt16();
        }

        public override void LoadData(BinaryReader reader, int lastIndex)
        {
            LoadDefaultData(reader);

            int index = reader.ReadInt32();

            while (index != -1)
            {
                ReplayMultipleTransformData data = new ReplayMultipleTransformData(_length);
                data.Read(reader);
                RecordData.Add(index, data);

                index = reader.ReadInt32();
            }

            RecordData.FinishTimeline(lastIndex);
        }

        protected override void DoDestroy()
        {
            dollies.Clear();
            dollies = null;
        }
    }
}
