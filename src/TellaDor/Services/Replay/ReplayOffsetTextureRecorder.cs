/*
 * Stores no data: the header and frame writers are empty. The recorder is added only for objects
 * that have an OffsetTextureDescriptor in their children and whose name contains "_TM".
 */
using TellaDor.Graphics;
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayOffsetTextureRecorder : ReplayBaseRecorder
    {
        public override RecorderID ID
        {
            get { return RecorderID.OFFSET_TEXTURE; }
        }

        protected override void WriteDefaultData()
        {
            //nothing to write here
        }

        protected override void Init()
        {
            //nothing to do
        }

        protected override void DoRecord()
        {
        }

        protected override bool HasToRecord()
        {
            return FirstFrame;
        }

        public override bool ShouldAddRecorder()
        {
            return GetComponentInChildren<OffsetTextureDescriptor>() != null &&
                this.gameObject.name.Contains("_TM");
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            this.Rate = 1;
        }
    }
}
