/*
 * Contract for a scene service over deformable terrains. It lists AGX terrains and height fields,
 * registers terrains and terrain modifiers from DynamicTerrain.Components, and exposes the terrain
 * and cargo managers. It also carries replay data into terrain and particles.
 */
using System.Collections.Generic;
using AGXUnity.Collide;
using AGXUnity.Model;

namespace TellaDor.Services
{
    public interface IDeformableTerrainsOperationsService : IService, ISceneService
    {
        List<DeformableTerrain> GetDeformableTerrains();
        List<HeightField> GetHeightFields();
        UnityEngine.TerrainData SmallMoundTerrainData { get; }
        /// <summary>
        /// The list methods return the DeformableTerrain type from the AGXUnity usings, while
        /// registration takes DynamicTerrain.Components.DeformableTerrain, a different type.
        /// </summary>
        void RegisterTerrain(DynamicTerrain.Components.DeformableTerrain terrain);
        void UnregisterTerrain(DynamicTerrain.Components.DeformableTerrain terrain);
        void RegisterTerrainModifier(DynamicTerrain.Components.TerrainModifier modifier);
        void UnregisterTerrainModifier(DynamicTerrain.Components.TerrainModifier modifier);
        ISceneryCargoManager GetSceneryCargoManager();
        DeformableTerrainManager TerrainManager { get; }
        event System.EventHandler<TellaDor.Services.DeformableTerrains.DeformableTerrainService.TileModifiedEventArgs> TileModifiedTerrain;
        event System.EventHandler<ParticlesData> Replay_ParticlesModify;
        /// <summary>
        /// Replay input arrives as a terrain id with an int array of compressed data, and particle
        /// data through its own method and event.
        /// </summary>
        void ApplyReplayMessageDataToTerrain(int terrainId, int[] compressedData);
        void RestoreTerrainInitialStatus();
        void ApplyReplayMessageDataToParticles(ParticlesData data);
        void ResetParticlesData();
        void ParticlesPause(bool enable);
    }
}
