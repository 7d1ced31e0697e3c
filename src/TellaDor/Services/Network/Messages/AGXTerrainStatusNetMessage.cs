/*
 * Carries one terrain's modified data. Serialize writes the int id, then the byte array with its
 * length, and Deserialize reads them back in that order, so the two methods must stay in step.
 * Serialize needs a non-null modifiedVertices.
 */
using UnityEngine.Networking;

namespace TellaDor.Services.Network.Messages
{
    public class AGXTerrainStatusNetMessage : BaseNetMessage
    {
        public AGXTerrainStatusData Data;

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(Data.terrainId);
            writer.WriteBytesAndSize(Data.modifiedVertices, Data.modifiedVertices.Length);
        }

        public override void Deserialize(NetworkReader reader)
        {
            Data = new AGXTerrainStatusData { terrainId = reader.ReadInt32(), modifiedVertices = reader.ReadBytesAndSize() };
        }
    }
}
