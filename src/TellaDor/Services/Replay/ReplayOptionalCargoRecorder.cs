/*
 * Records once the heights of optional cargo pieces on an object that has an OptionalCargoSync.
 * Init keeps the VehicleTextureDescriptors under it, inactive ones included, except those that
 * also carry a CargoDescriptor. WriteDefaultData writes their count, and DoRecord writes one
 * integer per piece.
 */
using TellaDor.Services.Replay.DataTypes;
using System.Collections.Generic;

namespace TellaDor.Services.Replay
{
    public class ReplayOptionalCargoRecorder : ReplayBaseRecorder
    {
        public override RecorderID ID
        {
            get { return RecorderID.OPTIONAL_CARGO_PIECES; }
        }

        private List<VehicleTextureDescriptor> _descriptors;
        private ReplayMultipleIntData value;

        protected override void WriteDefaultData()
        {
            Writer.Write((short)_descriptors.Count);
        }

        protected override void Init()
        {
            _descriptors = new List<VehicleTextureDescriptor>();
            _descriptors.AddRange(GetComponentsInChildren<VehicleTextureDescriptor>(true));

            // Decrementing i after a removal makes the loop look again at the item that shifted
            // into that index.
            for (int i = 0; i < _descriptors.Count; ++i)
            {
                if (ObjectUtil.IsNotNull(_descriptors[i].GetComponent<CargoDescriptor>()))
                {
                    _descriptors.Remove(_descriptors[i]);
                    --i;
                }
            }
        }

        protected override void DoRecord()
        {
            var values = new int[_descriptors.Count];
            for (var i = 0; i < _descriptors.Count; i++)
            {
                // Adds 100 per index to the first pivot's height, and the player subtracts i*100
                // again; index 1 with height 3 is stored as 103 and read back as 3.
                values[i] = 100 * i + _descriptors[i].TransformPivots[0].ObjectPositionY;
            }

            this.value = new ReplayMultipleIntData(values);
            this.value.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            // A frame is written only while FirstFrame is set.
            return FirstFrame;
        }

        public override bool ShouldAddRecorder()
        {
            return ObjectUtil.IsNotNull(GetComponent<OptionalCargoSync>());
        }

        public override void DefaultConfiguration()
        {
            base.DefaultConfiguration();
            this.Rate = 1;
            this.MemoryReservationInKiloBytes = 1;
        }
    }
}
