/*
 * Restores the heights of optional cargo pieces, which may be plates or wheel pivots, from a
 * single recorded frame. InitPlayer collects every VehicleTextureDescriptor under this object,
 * inactive ones included, and drops those that also carry a CargoDescriptor, the same filter the
 * recorder applies, so indexes line up. Play applies only its first frame: for each plate or wheel
 * pivot descriptor it builds a replay-mode creator, writes the decoded height to all pivots and
 * applies the settings.
 */
using TellaDor.Services.Replay.DataTypes;
using TellaDor.SimulatorModes;
using System.Collections.Generic;
using System.IO;

namespace TellaDor.Services.Replay
{
    public class ReplayOptionalCargoPlayer : ReplayBasePlayer<ReplayMultipleIntData>
    {
        private List<VehicleTextureDescriptor> _descriptors;
        private bool firstFrame = true;
        private PlateCreator _plateCreator;
        private WheelPivotCreator _wheelPivotCreator;
        private int _length;

        public override void InitPlayer()
        {
            _descriptors = new List<VehicleTextureDescriptor>();
            _descriptors.AddRange(GetComponentsInChildren<VehicleTextureDescriptor>(true));
            
            // Stepping i back after a removal rechecks the index the next item moved into; without
            // it, the second of two adjacent cargo descriptors would stay in the list.
            for (int i = 0; i < _descriptors.Count; ++i)
            {
                if (ObjectUtil.IsNotNull(_descriptors[i].GetComponent<CargoDescriptor>()))
                {
                    _descriptors.Remove(_descriptors[i]);
                    --i;
                }
            }
        }

        public override void Play(int index)
        {
            if (!firstFrame)
            {
                return;
            }

            ReplayMultipleIntData data = RecordData.Get(index);

            for (int i = 0; i < _descriptors.Count; ++i)
            {
                // Descriptors of any other type are skipped but still use up their index, which
                // keeps frame entry i aligned with descriptor i.
                if (_descriptors[i] is PlateDescriptor)
                {
                    _plateCreator = DescriptorCreators<PlateDescriptor, PlateCreator>.Create(_descriptors[i].gameObject);
                    _plateCreator.InitializeCreator(Mode.Replay);

                    foreach (var pivot in _plateCreator.Descriptor.TransformPivots)
                    {
                        // Removes the 100*i offset added by the recorder: for i = 2, a recorded
                        // 205 gives back a height of 5.
                        pivot.ObjectPositionY = data.Status[i] - (i*100); 
                    }
                    _plateCreator.SetSettings();
                }
                else if (_descriptors[i] is WheelsPivotDescriptor)
                {
                    _wheelPivotCreator = DescriptorCreators<WheelsPivotDescriptor, WheelPivotCreator>.Create(_descriptors[i].gameObject);
                    _wheelPivotCreator.InitializeCreator(Mode.Replay);

                    foreach (var pivot in _wheelPivotCreator.Descriptor.TransformPivots)
                    {
                        pivot.ObjectPositionY = data.Status[i] - (i * 100);
                    }
                    _wheelPivotCreator.SetSettings();
                }
            }
            firstFrame = false;
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
            _length = reader.ReadInt16();
        }

        public override void LoadData(BinaryReader reader, int lastIndex)
        {
            LoadDefaultData(reader);
            for (var time = reader.ReadInt32(); time != -1; time = reader.ReadInt32())
            {
                var data = new ReplayMultipleIntData(_length);
                data.Read(reader);
                RecordData.Add(time, data);
            }

            RecordData.FinishTimeline(lastIndex);
        }
    }
}
