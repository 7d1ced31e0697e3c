/*
 * Holds a fixed-length int array for replay. Write emits four bytes per element and no length, so
 * Read needs an object built with the recorded count.
 */
using System.IO;
using System.Linq;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayMultipleIntData : ReplayBaseData
    {
        public int[] Status { get; private set; } = new int[0];

        public ReplayMultipleIntData()
        {
        }

        public ReplayMultipleIntData(int count)
        {
            // A negative count throws when the array is allocated.
            Status = new int[count];
        }

        public ReplayMultipleIntData(int[] status)
        {
            // Keeps the caller's array, so later changes to it show here too.
            Status = status;
        }

        public override void Read(BinaryReader reader)
        {
            for (int i = 0; i < Status.Length; i++)
            {
                Status[i] = reader.ReadInt32();
            }
        }

        public override void Write(BinaryWriter writer)
        {
            foreach (int value in Status)
            {
                writer.Write(value);
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as ReplayMultipleIntData;
            return other != null && other.Status.SequenceEqual(Status);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Clear()
        {
            // Replaces the array, leaving any shared caller array untouched.
            Status = new int[0];
        }
    }
}
