/*
 * Restores wheel pivot heights during replay from integer frames. LoadData reads the descriptor
 * count, then time and frame pairs until a time of -1, and closes the timeline at lastIndex.
 * InitPlayer creates a replay-mode creator for every wheel pivot descriptor in the children. Play
 * uses only the first frame: it writes value i to all pivots of descriptor i, then applies that
 * creator's settings.
 */
using TellaDor.Services.Replay.DataTypes;
using TellaDor.SimulatorModes;
using System.IO;
using VehicleDynamics.Descriptors;

namespace TellaDor.Services.Replay
{
    public class ReplayMultipleWheelsPivotPlayer : ReplayBasePlayer<ReplayMultipleIntData>
    {
        /// <summary>
        /// Cleared after the first Play, so later frames are ignored.
        /// </summary>
        private bool _firstFrame = true;
        private WheelsPivotDescriptor[] _descriptors;
        private WheelPivotCreator[] _creators;
        private int _length;

        public override void InitPlayer()
        {
            _descriptors = GetComponentsInChildren<WheelsPivotDescriptor>();
            _creators = DescriptorCreators<WheelsPivotDescriptor, WheelPivotCreator>.CreateWithChildrens(gameObject);

            foreach (var creator in _creators)
            {
                creator.InitializeCreator(Mode.Replay);
            }
        }

        public override void Play(int index)
        {
            if (!_firstFrame)
            {
                return;
            }

            var data = RecordData.Get(index);

            for (var i = 0; i < _descriptors.Length; i++)
            {
                foreach (var pivot in _descriptors[i].TransformPivots)
                {
                    pivot.ObjectPositionY = data.Status[i];
                }
                // Creators and descriptors share indexes, so _creators[i] must match
                // _descriptors[i].
                _creators[i].SetSettings();
            }
            _firstFrame = false;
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
