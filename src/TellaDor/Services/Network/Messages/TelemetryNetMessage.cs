/*
 * Carries telemetry readings as id-value pairs. Serialize writes the count, then each key as an
 * int followed by its float, and Deserialize reads that layout back.
 */
using System.Collections.Generic;
using TellaDor.Services.Telemetry;
using UnityEngine.Networking;

namespace TellaDor.Services.Network.Messages
{
    public class TelemetryNetMessage : BaseNetMessage
    {
        public Dictionary<TelemetryId, float> values = new Dictionary<TelemetryId, float>();

        public TelemetryNetMessage()
        {
        }

        public TelemetryNetMessage(Dictionary<TelemetryId, float> values)
        {
            // Keeps the caller's dictionary itself, not a copy, so later edits to it change what
            // gets sent.
            this.values = values;
        }

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(values.Count);
            foreach (KeyValuePair<TelemetryId, float> entry in values)
            {
                writer.Write((int)entry.Key);
                writer.Write(entry.Value);
            }
        }

        public override void Deserialize(NetworkReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // The indexer overwrites a repeated key, and entries already present are kept.
                values[(TelemetryId)reader.ReadInt32()] = reader.ReadSingle();
            }
        }
    }
}
