/*
 * Replay sample for an enum value held as a 16-bit integer, so it takes two bytes in the stream.
 */
using System.IO;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayEnumData : ReplayBaseData
    {
        public short Value
        {
            get;
            private set;
        }

        public ReplayEnumData()
        {
        }

        public ReplayEnumData(short enumValue)
        {
            Value = enumValue;
        }
        /// <summary>
        /// The int overload truncates to short without a range check. For example, 70000 becomes
        /// 4464 after the cast.
        /// </summary>
        public ReplayEnumData(int enumValue)
        {
            Value = (short) enumValue;
        }

        public override void Read(BinaryReader reader)
        {
            Value = reader.ReadInt16();
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(Value);
        }

        public override bool Equals(object obj)
        {
            // Equality compares only the stored short.
            return (obj as ReplayEnumData).Value == Value;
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
