/*
 * Replay sample holding a fixed number of boolean flags, written as one byte per flag with no
 * length prefix. The count comes from the constructor, so the reader and writer must agree on it
 * beforehand. Read fills the existing list in place and does not grow it.
 */
using System.Collections.Generic;
using System.IO;
using Preconditions;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayMultipleBoolData : ReplayBaseData
    {
        public List<bool> Status
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of flags that are read, written and compared. It is set only by the constructors,
        /// and Clear leaves it unchanged.
        /// </summary>
        private int length;

        public ReplayMultipleBoolData()
        {
        }

        /// <summary>
        /// Builds count false flags so that Read has slots to overwrite.
        /// </summary>
        public ReplayMultipleBoolData(int count)
        {
            length = count;
            Status = new List<bool>();
            for (int i = 0; i < length; i++)
            {
                Status.Add(false);
            }
        }

        /// <summary>
        /// Keeps the caller's list instead of copying it, so later changes to that list show up in
        /// this sample.
        /// </summary>
        public ReplayMultipleBoolData(List<bool> status)
        {
            Status = status;
            length = status.Count;
        }

        /// <summary>
        /// Assigns to existing slots, so the list must already hold length entries.
        /// </summary>
        public override void Read(BinaryReader reader)
        {
            for (int i = 0; i < length; i++)
            {
                Status[i] = reader.ReadBoolean();
            }
        }

        public override void Write(BinaryWriter writer)
        {
            for (int i = 0; i < length; i++)
            {
                writer.Write(Status[i]);
            }
        }

        public override bool Equals(object obj)
        {
            var replayMultipleBoolData = obj as ReplayMultipleBoolData;

            if (ObjectUtil.IsNull(replayMultipleBoolData))
            {
                return false;
            }

            // Samples with different flag counts are never equal. Otherwise the flags are compared
            // position by position.
            if (replayMultipleBoolData.length != length)
            {
                return false;
            }

            for (int i = 0; i < length; i++)
            {
                if (!replayMultipleBoolData.Status[i].Equals(Status[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Clear()
        {
            if (ObjectUtil.IsNull(Status))
            {
                return;
            }

            // After this call the instance holds no list, because Status is set only by the
            // constructors.
            Status.Clear();
            Status = null;
        }
    }
}
