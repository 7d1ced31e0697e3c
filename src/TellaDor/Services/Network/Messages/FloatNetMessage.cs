/*
 * Carries one float, written as four bytes and read back with ReadSingle. The parameterless
 * constructor lets receivers create an empty message before Deserialize fills it, as the new()
 * constraints in INetworkMessageService require.
 */
using UnityEngine.Networking;

namespace TellaDor.Services.Network.Messages
{
    public class FloatNetMessage : BaseNetMessage
    {
        public float value;

        public FloatNetMessage()
        {
        }

        public FloatNetMessage(float value)
        {
            this.value = value;
        }

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(value);
        }

        public override void Deserialize(NetworkReader reader)
        {
            value = reader.ReadSingle();
        }
    }
}
