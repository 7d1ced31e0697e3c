/*
 * Stores one integer replay value and serializes it as a four-byte little-endian Int32.
 */
using System.IO;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayIntData : ReplayBaseData
    {
        public int Value;

        public ReplayIntData()
        {
        }

        public ReplayIntData(int value)
        {
            Value = value;
        }

        /// <summary>
        /// Must stay in step with Write: each reads or writes exactly four bytes.
        /// </summary>
        public override void Read(BinaryReader reader)
        {
            Value = reader.ReadInt32();
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(Value);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ReplayIntData;
            // The as cast lets a derived type compare equal when its Value matches.
            return other != null && other.Value == Value;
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
