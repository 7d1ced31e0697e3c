/*
 * Holds one backhoe load sample, a mode and a load value, and moves it through a binary stream;
 * Read must take the fields in the same order and widths that Write produces.
 */
using System.IO;
using Preconditions;
using UnityEngine.Serialization;
using VehicleDynamics.BackhoeLoaderModeComponent;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayAGXMultiLoadData : ReplayBaseData
    {
        public BackhoeModeType ModeType { get; set; }
        public float LoadValue { get; set; }

        public ReplayAGXMultiLoadData()
        {
        }

        /// <summary>
        /// Copy constructor; both fields are value types, so the copy shares no state with its
        /// source.
        /// </summary>
        public ReplayAGXMultiLoadData(ReplayAGXMultiLoadData ReplayMultiLoadData)
        {
            ModeType = ReplayMultiLoadData.ModeType;
            LoadValue = ReplayMultiLoadData.LoadValue;
        }

        public override void Clear()
        {
        }

        public override bool Equals(object obj)
        {
            var data = obj as ReplayAGXMultiLoadData;

            // Equality is exact on both fields. LoadValue uses a direct float comparison here, not
            // the tolerance helper that the other float samples use.
            if (data.ModeType != ModeType)
            {
                return false;
            }

            if (data.LoadValue != LoadValue)
            {
                return false;
            }

            return true;
        }

        public override void Read(BinaryReader reader)
        {
            // The mode is held as a 16-bit integer, so only enum values in the short range survive
            // a round trip.
            ModeType = (BackhoeModeType) reader.ReadInt16();
            LoadValue = BinaryStreamUtils.ReadFloat(reader);
        }

        public override void Write(BinaryWriter writer)
        {
            // This cast to short matches the ReadInt16 in Read, and LoadValue follows it as a
            // 4-byte float.
            writer.Write((short) ModeType);
            writer.Write(LoadValue);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
