/*
 * Serializes a fixed list of particle-system states for replay. Each entry is written as a bool, a
 * float and two bools, seven bytes in all, with no count. Read therefore fills existing entries,
 * and the object must be built with the recorded count.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayMultipleParticleSystemsData : ReplayBaseData
    {
        public ReplayMultipleParticleSystemsData()
        {
            ReplayParticleSystemsData = new List<ReplayParticleSystemData>();
        }

        public ReplayMultipleParticleSystemsData(int count)
        {
            // Each slot gets its own default entry for Read to fill; count 2 makes Read consume 14
            // bytes.
            ReplayParticleSystemsData = Enumerable.Range(0, count).Select(i => new ReplayParticleSystemData()).ToList();
        }

        public ReplayMultipleParticleSystemsData(List<ReplayParticleSystemData> data, bool clear)
        {
            // The list is kept, not copied, so Clear here also empties the caller's list.
            ReplayParticleSystemsData = data;
        }

        public List<ReplayParticleSystemData> ReplayParticleSystemsData { get; private set; }

        public override void Read(BinaryReader reader)
        {
            foreach (ReplayParticleSystemData data in ReplayParticleSystemsData)
            {
                // Field order must match Write exactly, or every later value is read at the wrong
                // offset.
                data.EmissionEnabled = reader.ReadBoolean();
                data.StartLifeTime = reader.ReadSingle();
                data.GoEnabled = reader.ReadBoolean();
                data.IsEmitting = reader.ReadBoolean();
            }
        }

        public override void Write(BinaryWriter writer)
        {
            foreach (ReplayParticleSystemData data in ReplayParticleSystemsData)
            {
                writer.Write(data.EmissionEnabled);
                writer.Write(data.StartLifeTime);
                writer.Write(data.GoEnabled);
                writer.Write(data.IsEmitting);
            }
        }

        public override bool Equals(object obj)
        {
            // Compares entries pairwise with ReplayParticleSystemData.Equals.
            return obj is ReplayMultipleParticleSystemsData other && other.ReplayParticleSystemsData.SequenceEqual(ReplayParticleSystemsData);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Clear()
        {
            ReplayParticleSystemsData.Clear();
        }
    }
}
