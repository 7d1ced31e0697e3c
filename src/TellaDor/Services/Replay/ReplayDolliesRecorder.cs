/*
 * Records dolly transforms for replay. Init collects the dollies from the descriptor, and
 * WriteDefaultData writes their count as an Int16 header. On each tick where any dolly has moved,
 * or on the first frame, DoRecord writes a fresh snapshot of all of them; the dolly player reads
 * these back by list position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayDolliesRecorder : ReplayBaseRecorder
    {
        private List<Transform> dollies = new List<Transform>();
        private DataTypes.ReplayMultipleTransformData _data;

        public override RecorderID ID => RecorderID.DOLLY_TRANSFORMS;

        public override bool ShouldAddRecorder()
        {
            return ObjectUtil.IsNotNull(GetComponent<DollyDescriptor>());
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            
            // Rate 7 and a 6000 KB reservation override what base.DefaultConfiguration set.
            Rate = 7;
            MemoryReservationInKiloBytes = 6000;
        }

        protected override void WriteDefaultData()
        {
            Writer.Write((Int16) dollies.Count);
        }

        protected override void Init()
        {
            
            foreach (var dolly in GetComponent<DollyDescriptor>().Dollies)
            {
                dollies.Add(dolly);
            }

            _data = new DataTypes.ReplayMultipleTransformData(dollies);
        }

        protected override void DoRecord()
        {
            // A new snapshot is taken on every write; the one built in Init is replaced here.
            _data = new DataTypes.ReplayMultipleTransformData(dollies);
            _data.Write(Writer);            
        }

        protected override bool HasToRecord()
        {
            return ReplayUtils.AnyHasMoved(dollies) || FirstFrame;
        }

        protected override void Dispose()
        {
            if (dollies != null)
            {
                dollies.Clear();
                dollies = null;
            }

            base.Dispose();
        }

    }
}
