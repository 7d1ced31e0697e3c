/*
 * Records the dumper's dump axis, telescopic cylinder axis and link, and every piston as one
 * multi-transform snapshot. The Int16 part count is written as default data. A fresh snapshot of
 * all parts is written whenever any of them has moved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayDumperRecorder : ReplayBaseRecorder
    {
        private List<Transform> _dumperComponents = new List<Transform>();
        private DataTypes.ReplayMultipleTransformData _data;

        public override RecorderID ID => RecorderID.DUMPER_TRANSFORMS;

        public override bool ShouldAddRecorder()
        {
            return ObjectUtil.IsNotNull(GetComponent<DumperDescriptor>());
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();

            Rate = 6;
            MemoryReservationInKiloBytes = 500;
        }

        protected override void WriteDefaultData()
        {
            Writer.Write((Int16) _dumperComponents.Count);
        }

        protected override void Init()
        {
            DumperDescriptor dumper = GetComponent<DumperDescriptor>();
            // This order defines the layout of every record and must match
            // ReplayDumperPlayer.InitPlayer.
            _dumperComponents.Add(dumper.dumpAxis);
            _dumperComponents.Add(dumper.telescopicCylinder.axis);
            _dumperComponents.Add(dumper.telescopicCylinder.link);
            
            for(int i = 0; i < dumper.telescopicCylinder.pistons.Length; i++)
            {
                _dumperComponents.Add(dumper.telescopicCylinder.pistons[i].t);
            }

            _data = new DataTypes.ReplayMultipleTransformData(_dumperComponents);
        }

        protected override void DoRecord()
        {
            _data = new DataTypes.ReplayMultipleTransformData(_dumperComponents);
            _data.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            // FirstFrame is not checked here, so nothing is written until some part moves.
            return ReplayUtils.AnyHasMoved(_dumperComponents);
        }

        protected override void Dispose()
        {
            if (_dumperComponents != null)
            {
                _dumperComponents.Clear();
                _dumperComponents = null;
            }

            base.Dispose();
        }
    }
}
