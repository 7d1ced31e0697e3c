/*
 * A single boolean replay sample that BinaryWriter and BinaryReader store as one byte.
 */
using System.IO;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayBoolData : ReplayBaseData
    {
        public bool Status
        {
            get;
            private set;
        }
        
        public ReplayBoolData()
        {
        }

        public ReplayBoolData(bool status)
        {
            // Status has a private setter, so after construction only Read changes it.
            Status = status;
        }

        public override void Read(BinaryReader reader)
        {
            Status = reader.ReadBoolean();
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write(Status);
        }

        public override bool Equals(object obj)
        {
            // Equality depends only on the flag.
            return (obj as ReplayBoolData).Status == Status;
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
