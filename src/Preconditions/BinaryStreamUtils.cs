/*
 * Reads and writes floats and colors through BinaryReader and BinaryWriter, storing a color as
 * four single-precision values in r, g, b, a order.
 */
using System.IO;
using UnityEngine;

namespace Preconditions
{
    public static class BinaryStreamUtils
    {
        public static float ReadFloat(BinaryReader reader)
        {
            return reader.ReadSingle();
        }

        public static Color ReadColor(BinaryReader reader)
        {
            // C# evaluates arguments left to right, so the four reads fill r, g, b, a in the order
            // Write stores them.
            return new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }

        public static void Write(BinaryWriter writer, Color color)
        {
            writer.Write(color.r);
            writer.Write(color.g);
            writer.Write(color.b);
            writer.Write(color.a);
        }
    }
}
