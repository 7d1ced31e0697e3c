/*
 * Holds a fixed list of per-transform replay entries and hands each one the reader or writer in
 * list order. No count is written, so reading needs an object built with the recorded count.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayMultipleTransformData : ReplayBaseData
    {
        public List<ReplayTransformData> Transforms { get; private set; } = new List<ReplayTransformData>();

        public ReplayMultipleTransformData()
        {
        }

        public ReplayMultipleTransformData(int count)
        {
            // Default entries are placeholders for Read to fill.
            for (int i = 0; i < count; i++)
            {
                Transforms.Add(new ReplayTransformData());
            }
        }

        public ReplayMultipleTransformData(List<Transform> transforms)
        {
            // Creates one entry per transform in the given order, which fixes the order of their
            // data in the stream.
            Transforms = transforms.Select(transform => new ReplayTransformData(transform)).ToList();
        }

        public override void Read(BinaryReader reader)
        {
            foreach (ReplayTransformData transform in Transforms)
            {
                transform.Read(reader);
            }
        }

        public override void Write(BinaryWriter writer)
        {
            foreach (ReplayTransformData transform in Transforms)
            {
                transform.Write(writer);
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as ReplayMultipleTransformData;
            // Equality depends on list order and on ReplayTransformData.Equals.
            return other != null && other.Transforms.SequenceEqual(Transforms);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Clear()
        {
            Transforms.Clear();
        }
    }
}
