/*
 * Holds a fixed-length list of floats for replay. Write emits each float as four bytes with no
 * count, so Read only refills the slots the object was built with.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayMultipleFloatData : ReplayBaseData
    {
        public List<float> Status { get; private set; } = new List<float>();

        public ReplayMultipleFloatData()
        {
        }

        public ReplayMultipleFloatData(int count)
        {
            // Negative counts become an empty list; count 3 gives three zeros.
            Status = Enumerable.Repeat(0f, System.Math.Max(count, 0)).ToList();
        }

        public ReplayMultipleFloatData(float[] status)
        {
            Status = status.ToList();
        }

        public override void Read(BinaryReader reader)
        {
            // Reads Status.Count floats, for example 12 bytes for three slots; after Clear it
            // reads nothing.
            for (int i = 0; i < Status.Count; i++)
            {
                Status[i] = reader.ReadSingle();
            }
        }

        public override void Write(BinaryWriter writer)
        {
            foreach (float value in Status)
            {
                writer.Write(value);
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as ReplayMultipleFloatData;
            // Counts are checked first because Zip stops at the shorter list.
            return other != null && other.Status.Count == Status.Count && other.Status.Zip(Status, MathUtils.AreEquals).All(equal => equal);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Clear()
        {
            Status.Clear();
        }
    }
}
