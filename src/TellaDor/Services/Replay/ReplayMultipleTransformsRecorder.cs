/*
 * Records positions and rotations of the transforms listed on a MultipleTransformsDescriptor. A
 * frame is written when ReplayUtils.AnyHasMoved reports a change, or on the first frame. The
 * transform count is written as the header for the player. On Dispose, every transform is shifted
 * by the scenery's unusedAssetsPosition and one final time and frame pair is written at lastIndex
 * plus Rate, so the replay ends with the transforms at that shifted place.
 */
using System.Collections.Generic;
using TellaDor.Configuration;
using TellaDor.Services.Replay.DataTypes;
using TellaDor.Services.SceneryService;
using UnityEngine;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayMultipleTransformsRecorder : ReplayBaseRecorder
    {
        public override RecorderID ID
        {
            get { return RecorderID.MULTIPLE_TRANSFORMS; }
        }

        private List<Transform> transforms = new List<Transform>();

        [InjectAttribute] private IConfiguration _configuration;

        /// <summary>
        /// Read from the injected configuration on first access and cached afterwards.
        /// </summary>
        public BasicScenerySetting Setting
        {
            get
            {
                if (_basicScenerySetting == null)
                {
                    return _basicScenerySetting = _configuration.GetSetting<BasicScenerySetting>();
                }

                return _basicScenerySetting;
            }
        }

        private ReplayMultipleTransformData data;
        private BasicScenerySetting _basicScenerySetting;

        public override bool ShouldAddRecorder()
        {
            return this.gameObject.GetComponent<MultipleTransformsDescriptor>() != null;
        }

        public override void DefaultConfiguration()
        {
            this.Rate = 15;
            this.MemoryReservationInKiloBytes = 6000;
        }

        protected override void DoRecord()
        {
            this.data = new ReplayMultipleTransformData(this.transforms);
            this.data.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            // FirstFrame guarantees an opening frame even if nothing ever moves.
            return ReplayUtils.AnyHasMoved(this.transforms) || FirstFrame;
        }

        protected override void Init()
        {
            foreach (var childTransform in this.GetComponent<MultipleTransformsDescriptor>().transforms)
            {
                transforms.Add(childTransform);
            }

            this.data = new ReplayMultipleTransformData(this.transforms);
        }

        protected override void WriteDefaultData()
        {
            Writer.Write((short)transforms.Count);
        }


        protected override void Dispose()
        {
            for (int i = 0; i < this.transforms.Count; ++i)
            {
                transforms[i].position += Setting.unusedAssetsPosition;
            }

            // Time value for the closing frame, one Rate step after the last index, in the same
            // time-then-frame layout the player reads.
            Writer.Write(lastIndex + this.Rate);
            // The snapshot is taken after the shift, so the closing frame holds the offset
            // positions.
            this.data = new ReplayMultipleTransformData(this.transforms);
            this.data.Write(Writer);

            if (this.transforms != null)
            {
                this.transforms.Clear();
                this.transforms = null;
            }

            base.Dispose();
        }
    }
}
