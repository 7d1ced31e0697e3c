/*
 * Replays deformable terrain tiles. Each frame holds a list of tiles with compressed vertex data,
 * and PlayTo passes every non-empty tile's data to the terrain service. Frames equal to the last
 * applied one are skipped. After an unpause, Play first calls RewindTo, which restores the initial
 * terrain and replays earlier frames before the current frame is applied.
 */
using System.Collections.Generic;
using System.IO;
using TellaDor.Services.DeformableTerrains;
using TellaDor.Services.Replay.DataTypes;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayDeformableTerrainPlayer : ReplayBasePlayer<ReplayMultipleDeformableTerrainData>
    {

        [Inject]
        private IDeformableTerrainsOperationsService _terrainService;

        private int length;
        private ReplayMultipleDeformableTerrainData _lastData;
        private bool unPaused;

        private class RecordPreviousHeightData
        {
            public int index;
            public int x;
            public int z;
            public float prevHeight;

            public RecordPreviousHeightData(int _index, int _x, int _z, float _prevHeight)
            {
                index = _index;
                x = _x;
                z = _z;
                prevHeight = _prevHeight;
            }
        }

        private List<int> modifiedZoneIDs;

        public override void InitPlayer()
        {
            _lastData = new ReplayMultipleDeformableTerrainData();
            modifiedZoneIDs = new List<int>();
        }

        public override void Play(int index)
        {
            if (unPaused)
            {
                RewindTo(index);
                unPaused = false;
            }

            PlayTo(index);
        }

        private void PlayTo(int index)
        {
            // Reached for every index from 0 during a rewind, so the collection lookup is used for
            // each one.
            var data = RecordData.Get(index);
            if (data.Equals(_lastData))
            {
                return;
            }

            _lastData = data;

            foreach (ReplayDeformableTerrainData tile in data.Tiles)
            {
                if (tile.VertexesCompressed.Length != 0)
                {
                    _terrainService.ApplyReplayMessageDataToTerrain(0, tile.VertexesCompressed);
                }
            }
        }

        public override void RewindTo(int index)
        {
            _terrainService.RestoreTerrainInitialStatus();
            // Stops before index. When reached from Play, the PlayTo that follows applies index
            // itself.
            for (int i = 0; i < index; i++)
            {
                PlayTo(i);
            }
        }

        public override void Unpause()
        {
            unPaused = true;
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
        }

        public override void LoadData(BinaryReader reader, int lastIndex)
        {
            LoadDefaultData(reader);

            for (int index = reader.ReadInt32(); index != -1; index = reader.ReadInt32())
            {
                // Each frame has its own tile count: int32 index, short count, tile data, repeated
                // until -1.
                length = reader.ReadInt16();
                var data = new ReplayMultipleDeformableTerrainData(length);
                data.Read(reader);
                RecordData.Add(index, data);
            }

            RecordData.FinishTimeline(lastIndex);
        }
        protected override void DoDestroy()
        {
            base.DoDestroy();

        }
    }
}
