/*
 * Replays the dumper's moving parts from multi-transform records. InitPlayer builds the part list
 * in the same order as the dumper recorder: dump axis, telescopic cylinder axis and link, then
 * each piston. LoadDefaultData reads the Int16 part count from the recording, and LoadData reads
 * Int32 index and record pairs until -1. Play sets the position and Euler rotation of each part by
 * list index.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayDumperPlayer : ReplayBasePlayer<ReplayMultipleTransformData>
    {
        private List<Transform> _dumperComponents = new List<Transform>();
        private int _length;

        public override void InitPlayer()
        {
            DumperDescriptor dumper = GetComponent<DumperDescriptor>();
            _dumperComponents.Add(dumper.dumpAxis);
            _dumperComponents.Add(dumper.telescopicCylinder.axis);
            _dumperComponents.Add(dumper.telescopicCylinder.link);

            // The piston count comes from the current descriptor, so it must match the recording
            // for the parts to line up.
            for(int i = 0; i < dumper.telescopicCylinder.pistons.Length; i++)
            {
                _dumperComponents.Add(dumper.telescopicCylinder.pistons[i].t);
            }
        }

        public override void Play(int index)
        {
            ReplayMultipleTransformData data = RecordData.Get(index);

            // Loops up to the recorded count, so the descriptor must provide at least that many
            // parts.
            for (int i = 0; i < _length; i++)
            {
                _dumperComponents[i].position = data.Transforms[i].Position;
                _dumperComponents[i].eulerAngles = data.Transforms[i].Rotation;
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
            _dumperComponents.Clear();
            _dumperComponents = null;
        }
    }
}
