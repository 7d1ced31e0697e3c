/*
 * Carries one int, written and read as a 32-bit value. The parameterless constructor satisfies the
 * new() constraint on the message service's generic registration methods.
 */
using UnityEngine.Networking;

namespace TellaDor.Services.Network.Messages
{
    public class IntNetMessage : BaseNetMessage
    {
        public int value;

        public IntNetMessage()
        {
        }

        public IntNetMessage(int value)
        {
            this.value = value;
        }

        public override void Serialize(NetworkWriter writer)
        {
            writer.Write(value);
        }

        public override void Deserialize(NetworkReader reader)
        {
            value = reader.ReadInt32();
        }
    }
}
