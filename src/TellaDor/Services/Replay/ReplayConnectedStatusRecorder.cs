/*
 * Records an int for objects tagged ReplayConnectedStatus, using the recorder's lastIndex. A frame
 * is written on the first call and whenever the last written value does not Equals the current
 * one. Rate is 3.
 */
using TellaDor.Customizations.ApiMessages._2016_1;
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayConnectedStatusRecorder : ReplayBaseRecorder
    {
        private ReplayIntData data;
        public override RecorderID ID
        {
            get { return RecorderID.CONNECTED_STATUS; }
        }

        protected override void Init()
        {
            // lastIndex is still 0 here unless Record has already run, so the starting value is
            // normally 0.
            data = GetCurrentStatus();
        }


        public override bool ShouldAddRecorder()
        {
            MultiTag tag = GetComponent<MultiTag>();
            return tag != null && tag.ContainsTag(Tags.ReplayConnectedStatus);
        }

        protected override void DoRecord()
        {
            data = GetCurrentStatus();
            data.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            // Compares against the value last written in DoRecord or Init, relying on
            // ReplayIntData.Equals.
            return !data.Equals(GetCurrentStatus()) || FirstFrame;
        }

        private int _firstActiveIndex = 0;
        private int _lastActiveIndex = 0;

        protected override void WriteDefaultData()
        {

        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            Rate = 3;
        }


        /// <summary>
        /// Both branches return lastIndex. The first branch also latches the first non-zero index:
        /// lastIndex values 0, 0, 12, 15 give 0, 0, 12, 15 with _firstActiveIndex ending at 12.
        /// </summary>
        private ReplayIntData GetCurrentStatus()
        {
            if (lastIndex != 0 && _firstActiveIndex == 0)
            {
                _firstActiveIndex = lastIndex;
                return new ReplayIntData(_firstActiveIndex);
            }

            return new ReplayIntData(lastIndex);
        }
    }
}
