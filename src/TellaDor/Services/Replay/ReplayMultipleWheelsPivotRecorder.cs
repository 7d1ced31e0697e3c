/*
 * Records the height of each wheel pivot descriptor under this object as one integer frame, after
 * a header holding the descriptor count. HasToRecord returns the base FirstFrame flag, so only the
 * first frame is written.
 */
using TellaDor.Services.Replay.DataTypes;
using VehicleDynamics.Descriptors;

namespace TellaDor.Services.Replay
{
    public class ReplayMultipleWheelsPivotRecorder : ReplayBaseRecorder
    {
        public override RecorderID ID
        {
            get { return RecorderID.MULTIPLE_WHEELS; }
        }

        private WheelsPivotDescriptor[] _descriptors;
        private ReplayMultipleIntData value;

        protected override void WriteDefaultData()
        {
            Writer.Write((short)_descriptors.Length);
        }

        protected override void Init()
        {
            _descriptors = GetComponentsInChildren<WheelsPivotDescriptor>();
        }

        protected override void DoRecord()
        {
            var values = new int[_descriptors.Length];
            for (var i = 0; i < _descriptors.Length; i++)
            {
                // Only the first pivot of each descriptor is read; playback copies this value to
                // all of that descriptor's pivots.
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
            // Added only when there are two or more wheel pivot descriptors.
            return GetComponentsInChildren<WheelsPivotDescriptor>().Length > 1;
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            this.Rate = 1;
            this.MemoryReservationInKiloBytes = 1;
        }
    }
}
