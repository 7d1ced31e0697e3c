/*
 * Replay sample for one Unity Color. The byte layout lives in BinaryStreamUtils, so ReadColor and
 * its matching Write must stay symmetric.
 */
using System.IO;
using Preconditions;
using UnityEngine;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayColorData : ReplayBaseData
    {
        /// <summary>
        /// This is a public field rather than a property, so callers can change the color after
        /// construction.
        /// </summary>
        public Color Value;

        public ReplayColorData()
        {
        }

        public ReplayColorData(Color value)
        {
            Value = value;
        }

        public override void Read(BinaryReader reader)
        {
            Value = BinaryStreamUtils.ReadColor(reader);
        }

        public override void Write(BinaryWriter writer)
        {
            BinaryStreamUtils.Write(writer, Value);
        }

        public override bool Equals(object obj)
        {
            var data = obj as ReplayColorData;

            // The channels are compared with the tolerance helper in the order r, g, b, a, and the
            // first channel that differs ends the check.
            if (!MathUtils.AreEquals(data.Value.r, Value.r))
            {
                return false;
            }

            if (!MathUtils.AreEquals(data.Value.g, Value.g))
            {
                return false;
            }

            if (!MathUtils.AreEquals(data.Value.b, Value.b))
            {
                return false;
            }

            if (!MathUtils.AreEquals(data.Value.a, Value.a))
            {
                return false;
            }

            return true;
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
