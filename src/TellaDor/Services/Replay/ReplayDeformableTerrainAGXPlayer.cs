/*
 * Replays terrain height changes through the injected service's TerrainManager. Each frame carries
 * a terrain id and modified vertices. Non-empty vertices are applied as heights. Empty vertices
 * reset one terrain, or all terrains when the id is -1. Frames equal to the last applied one are
 * skipped. After an unpause, the next Play first rebuilds state with RewindTo.
 */
using System.Collections.Generic;
using System.IO;
using TellaDor.Services.DeformableTerrains;
using TellaDor.Services.Replay.DataTypes;
using Zenject;

namespace TellaDor.Services.Replay
{
    public class ReplayDeformableTerrainAGXPlayer : ReplayBasePlayer<ReplayDeformableTerrainAGXData>
    {
        /// <summary>
        /// Play and RewindTo dereference it whenever a frame differs from the last one.
        /// </summary>
        [InjectOptional]
        private readonly IDeformableTerrainsOperationsService terrainService;

        private ReplayDeformableTerrainAGXData lastData;
        private bool unPaused;

        public override void InitPlayer()
        {
            lastData = new ReplayDeformableTerrainAGXData();
        }

        public override void LoadDefaultData(BinaryReader reader)
        {}

        public override void Play(int index)
        {
            if (unPaused)
            {
                RewindTo(index);
                unPaused = false;
            }

            ReplayDeformableTerrainAGXData data;
            // Indices without a stored frame change nothing.
            if (!RecordData.TryGet(index, out data))
            {
                return;
            }

            // Repeated identical frames are applied only once.
            if (data.Equals(lastData))
            {
                return;
            }

            lastData = data;
            if (data.modifiedVertices.Length == 0)
            {
                if (data.terrainId == -1)
                    terrainService.TerrainManager.ResetAllTerrainHeights();
                else
                    terrainService.TerrainManager.ResetTerrainHeights(data.terrainId);
            }
            else
            {
                ApplyReplayDataToTerrain(data);
            }
        }

        /// <summary>
        /// Resets all heights, then scans frames 0 to index and keeps, per terrain, the last dig
        /// not followed by a reset. Only those frames are reapplied. Example: dig t1, dig t2, reset
        /// t1, dig t2 leaves only the fourth frame to apply.
        /// </summary>
        public override void RewindTo(int index)
        {
            ReplayDeformableTerrainAGXData data = RecordData.Get(index);
            // If the target frame is the one already applied, nothing is reset.
            if (data.Equals(lastData))
            {
                return;
            }

            lastData = data;
            terrainService.TerrainManager.ResetAllTerrainHeights();
            if (data.terrainId == -1)
            {
                // The target frame is a global reset, so the reset above already matches it.
                return;
            }
            Dictionary<int, int> terrainIdToLastDiggedTraceIndex = new Dictionary<int, int>();
            for (int i = 0; i <= index; i++)
            {
                var indexData = RecordData.Get(i);
                if (indexData.terrainId != -1 && indexData.modifiedVertices.Length != 0)
                    terrainIdToLastDiggedTraceIndex[indexData.terrainId] = i;
                else if (indexData.terrainId != -1)
                    terrainIdToLastDiggedTraceIndex.Remove(indexData.terrainId);
                else
                    terrainIdToLastDiggedTraceIndex.Clear();
            }

            foreach (var lastDiggedTraceIndex in terrainIdToLastDiggedTraceIndex.Values)
            {
                var lastDiggedTrace = RecordData.Get(lastDiggedTraceIndex);
                ApplyReplayDataToTerrain(lastDiggedTrace);
            }
        }

        public override void Unpause()
        {
            unPaused = true;
        }

        private void ApplyReplayDataToTerrain(ReplayDeformableTerrainAGXData data)
        {
            var modifiedVerticesList = DeformableTerrainManager.ConvertToVerticesList(data.modifiedVertices);
            terrainService.TerrainManager.SetTerrainHeights(data.terrainId, modifiedVerticesList);
        }
    }
}
