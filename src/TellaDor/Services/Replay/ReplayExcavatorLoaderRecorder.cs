/*
 * Records the excavator loader's moving parts as multi-transform snapshots. Init gathers seventeen
 * transforms from the descriptor in a fixed order, and WriteDefaultData writes that count as an
 * Int16 header. Whenever any of them has moved, DoRecord writes a fresh snapshot of all seventeen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayExcavatorLoaderRecorder : ReplayBaseRecorder
    {
        private List<Transform> _excavatorComponents = new List<Transform>();
        private DataTypes.ReplayMultipleTransformData _data;

        public override RecorderID ID => RecorderID.EXCAVATOR_LOADER_TRANSFORMS;

        public override bool ShouldAddRecorder()
        {
            return ObjectUtil.IsNotNull(GetComponent<ExcavatorLoaderDescriptor>());
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();

            Rate = 6;
            // Rate 6 and a 500 KB reservation override what base.DefaultConfiguration set.
            MemoryReservationInKiloBytes = 500;
        }

        protected override void WriteDefaultData()
        {
            Writer.Write((Int16) _excavatorComponents.Count);
        }

        protected override void Init()
        {
            // This order defines the layout of each record: boom, rear bucket, front bucket, arm
            // and swing axes, then the axis, piston and link of each of four cylinders.
            ExcavatorLoaderDescriptor excavator = GetComponent<ExcavatorLoaderDescriptor>();

            _excavatorComponents.Add(excavator.boomAxis);
            _excavatorComponents.Add(excavator.rearBucketAxis);
            _excavatorComponents.Add(excavator.frontBucketAxis);
            _excavatorComponents.Add(excavator.armAxis);
            _excavatorComponents.Add(excavator.swingAxis);
            _excavatorComponents.Add(excavator.boomToArmUpCylinder.axis);
            _excavatorComponents.Add(excavator.boomToArmUpCylinder.piston);
            _excavatorComponents.Add(excavator.boomToArmUpCylinder.link);
            _excavatorComponents.Add(excavator.boomToArmDownCylinder.axis);
            _excavatorComponents.Add(excavator.boomToArmDownCylinder.piston);
            _excavatorComponents.Add(excavator.boomToArmDownCylinder.link);
            _excavatorComponents.Add(excavator.boomToSwingCylinder.axis);
            _excavatorComponents.Add(excavator.boomToSwingCylinder.piston);
            _excavatorComponents.Add(excavator.boomToSwingCylinder.link);
            _excavatorComponents.Add(excavator.bucketToBoomCylinder.axis);
            _excavatorComponents.Add(excavator.bucketToBoomCylinder.piston);
            _excavatorComponents.Add(excavator.bucketToBoomCylinder.link);
            _data = new DataTypes.ReplayMultipleTransformData(_excavatorComponents);
        }

        protected override void DoRecord()
        {
            _data = new DataTypes.ReplayMultipleTransformData(_excavatorComponents);
            _data.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            // FirstFrame is not checked, so no record is written until some part moves.
            return ReplayUtils.AnyHasMoved(_excavatorComponents);
        }

        protected override void Dispose()
        {
            // The list is emptied and dropped before the base cleanup runs, and the null check
            // keeps a second Dispose from throwing.
            if (_excavatorComponents != null)
            {
                _excavatorComponents.Clear();
                _excavatorComponents = null;
            }

            base.Dispose();
        }
    }
}
