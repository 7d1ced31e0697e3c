/*
 * Records the height of each plate descriptor under this object as one integer frame, with the
 * plate count written as the header. HasToRecord follows the base FirstFrame flag, so only the
 * opening frame is stored.
 */
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayMultiplePlatesRecorder : ReplayBaseRecorder
    {
        public override RecorderID ID
        {
            get { return RecorderID.MULTIPLE_PLATE; }
        }

        private PlateDescriptor[] _descriptors;
        private ReplayMultipleIntData value;

        protected override void WriteDefaultData()
        {
            Writer.Write((short)_descriptors.Length);
        }

        protected override void Init()
        {
            _descriptors = GetComponentsInChildren<PlateDescriptor>();
        }

        protected override void DoRecord()
        {
            var values = new int[_descriptors.Length];
            for (var i = 0; i < _descriptors.Length; i++)
            {
                // Only the first pivot of each plate is sampled; the player writes this value back
                // to all of that plate's pivots.
                values[i] = _descriptors[i].TransformPivots[0].ObjectPositionY;
            }

            this.value = new ReplayMultipleIntData(values);
            this.value.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            return FirstFrame;
        }

        public override bool ShouldAddRecorder()
        {
            // Added only when there are at least two plate descriptors.
            return GetComponentsInChildren<PlateDescriptor>().Length > 1;
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            this.Rate = 1;
            this.MemoryReservationInKiloBytes = 1;
        }
    }
}
