/*
 * A sample with no payload: it writes and reads zero bytes, and every comparison reports it as
 * equal.
 */
using System.IO;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayEmptyData : ReplayBaseData
    {
        public ReplayEmptyData()
        {
        }

        public override void Read(BinaryReader reader)
        {
        }

        public override void Write(BinaryWriter writer)
        {
        }

        public override bool Equals(object obj)
        {
            // Returns true for any argument because there is no state to compare.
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
