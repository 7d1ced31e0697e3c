/*
 * Holds per-particle-system shape state for replay. The outer value class carries two flags and
 * two Vector3s, and the nested list type serializes a fixed number of them. Each entry takes two
 * bools and then six floats, 26 bytes in all, and no count is written. Read therefore only refills
 * entries the list already holds, and the list must be built with the recorded count. The outer
 * class does no I/O of its own.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayParticleShapeSystemData
    {
        public class ReplayMultipleParticleShapeSystemsData : ReplayBaseData
        {
            public ReplayMultipleParticleShapeSystemsData()
            {
                ReplayParticleShapeSystemsData = new List<ReplayParticleShapeSystemData>();
            }

            public ReplayMultipleParticleShapeSystemsData(int count)
            {
                // Each slot gets its own instance; count 2 makes Read consume 52 bytes.
                ReplayParticleShapeSystemsData = Enumerable.Range(0, count).Select(i => new ReplayParticleShapeSystemData()).ToList();
            }

            public ReplayMultipleParticleShapeSystemsData(List<ReplayParticleShapeSystemData> data, bool clear)
            {
                // The list is kept by reference, so Clear also empties the caller's list.
                ReplayParticleShapeSystemsData = data;
            }

            public List<ReplayParticleShapeSystemData> ReplayParticleShapeSystemsData { get; private set; }

            public override void Read(BinaryReader reader)
            {
                foreach (ReplayParticleShapeSystemData data in ReplayParticleShapeSystemsData)
                {
                    data.EmissionEnabled = reader.ReadBoolean();
                    data.IsEmitting = reader.ReadBoolean();
                    // C# evaluates arguments left to right, so the three reads fill x, y and z in
                    // order.
                    data.ShapePosition = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                    data.ShapeScale = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                }
            }

            public override void Write(BinaryWriter writer)
            {
                foreach (ReplayParticleShapeSystemData data in ReplayParticleShapeSystemsData)
                {
                    writer.Write(data.EmissionEnabled);
                    writer.Write(data.IsEmitting);
                    // Writes position before scale, each as x, y, z, matching the order Read
                    // expects.
                    foreach (Vector3 v in new[] { data.ShapePosition, data.ShapeScale })
                    {
                        writer.Write(v.x);
                        writer.Write(v.y);
                        writer.Write(v.z);
                    }
                }
            }

            public override bool Equals(object obj)
            {
                // Compares entries pairwise with the outer class's Equals, so order and count must
                // match.
                return obj is ReplayMultipleParticleShapeSystemsData other && other.ReplayParticleShapeSystemsData.SequenceEqual(ReplayParticleShapeSystemsData);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public override void Clear()
            {
                ReplayParticleShapeSystemsData.Clear();
            }
        }

        public ReplayParticleShapeSystemData()
        {
        }

        public ReplayParticleShapeSystemData(bool emissionEnabled, bool isEmitting, Vector3 shapePosition, Vector3 shapeScale)
        {
            EmissionEnabled = emissionEnabled;
            IsEmitting = isEmitting;
            ShapePosition = shapePosition;
            ShapeScale = shapeScale;
        }

        public bool EmissionEnabled { get; set; }
        public bool IsEmitting { get; set; }
        public Vector3 ShapePosition { get; set; }
        public Vector3 ShapeScale { get; set; }

        public override bool Equals(object obj)
        {
            // Unity's Vector3 equality treats vectors within a very small distance as equal, while
            // the flags must match exactly.
            return obj is ReplayParticleShapeSystemData other && other.EmissionEnabled == EmissionEnabled && other.IsEmitting == IsEmitting
                   && other.ShapePosition == ShapePosition && other.ShapeScale == ShapeScale;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
