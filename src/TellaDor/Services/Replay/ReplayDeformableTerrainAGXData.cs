/*
 * Holds one terrain's id and a byte blob for replay, written as the id, then the length, then the
 * bytes.
 */
using System.IO;
using System.Linq;
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayDeformableTerrainAGXData : ReplayBaseData
    {
        public int terrainId = -1;
        public byte[] modifiedVertices = new byte[0];

        public void CopyTo(ReplayDeformableTerrainAGXData other)
        {
            other.terrainId = terrainId;
            // Shares the array rather than copying it, so changing its bytes affects both objects.
            other.modifiedVertices = modifiedVertices;
        }

        public override void Read(BinaryReader reader)
        {
            terrainId = reader.ReadInt32();
            // The length prefix comes first: id 3 with 10 bytes spans 18 bytes. A short stream
            // yields fewer bytes.
            modifiedVertices = reader.ReadBytes(reader.ReadInt32());
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(terrainId);
            writer.Write(modifiedVertices.Length);
            writer.Write(modifiedVertices);
        }

        public override bool Equals(object obj)
        {
            return obj is ReplayDeformableTerrainAGXData other && other.terrainId == terrainId && other.modifiedVertices.SequenceEqual(modifiedVertices);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Clear()
        {
            // -1 and an empty array are the same defaults a fresh object starts with.
            terrainId = -1;
            modifiedVertices = new byte[0];
        }
    }
}
