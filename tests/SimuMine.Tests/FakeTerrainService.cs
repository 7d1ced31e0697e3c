/*
 * Stands in for the deformable-terrain service in tests. It hands out whatever terrains and height
 * fields a test puts in its public lists. It becomes ready when Ready or InitializeInScene is
 * called, and it records every terrain and modifier registered with it in Registered. Replay,
 * particle and end-of-scene calls do nothing, and TerrainManager is null.
 */
using System.Collections.Generic;
using AGXUnity.Collide;
using AGXUnity.Model;
using TellaDor.Services;

/// <summary>The terrain service the scene's terrain parts wait for: its terrains, and Ready() to say it is ready; it keeps
/// what the scene registers with it.</summary>
public class FakeTerrainService : IDeformableTerrainsOperationsService
{
    public List<DeformableTerrain> Terrains = new List<DeformableTerrain>();
    public List<HeightField> HeightFields = new List<HeightField>();
    public string ServiceName { get { return "FakeTerrainService"; } }
    public bool IsServiceReady { get; private set; }
    public event ServiceReady OnServiceReady;
    public event ServiceInitializationFailed OnServiceFailed;
    public List<DeformableTerrain> GetDeformableTerrains() { return Terrains; }
    public List<HeightField> GetHeightFields() { return HeightFields; }
    /// <summary>
    /// Sets IsServiceReady before raising OnServiceReady, so a handler that checks the flag sees it
    /// true. With no subscriber only the flag changes, and a second call raises the event again.
    /// </summary>
    public void Ready() { IsServiceReady = true; OnServiceReady?.Invoke(this); }
    public UnityEngine.TerrainData SmallMoundTerrainData { get; set; }
    public readonly List<UnityEngine.Object> Registered = new List<UnityEngine.Object>();
    public void RegisterTerrain(DynamicTerrain.Components.DeformableTerrain terrain) { Registered.Add(terrain); }
    /// <summary>
    /// List.Remove drops only the first matching entry, so an object registered twice stays listed
    /// once after one unregister.
    /// </summary>
    public void UnregisterTerrain(DynamicTerrain.Components.DeformableTerrain terrain) { Registered.Remove(terrain); }
    public void RegisterTerrainModifier(DynamicTerrain.Components.TerrainModifier modifier) { Registered.Add(modifier); }
    public void UnregisterTerrainModifier(DynamicTerrain.Components.TerrainModifier modifier) { Registered.Remove(modifier); }
    /// <summary>
    /// Becomes ready at once and ignores the exercise configuration, so parts waiting on the
    /// service start within this call.
    /// </summary>
    public void InitializeInScene(IExerciseConfiguration exerciseConfiguration) { Ready(); }
    public void OnExerciseEndInScene() { }
    public void FinalizeInScene() { }
    public ISceneryCargoManager CargoManager;
    /// <summary>
    /// Returns whatever a test assigned to CargoManager, or null if none.
    /// </summary>
    public ISceneryCargoManager GetSceneryCargoManager() { return CargoManager; }
    public DeformableTerrainManager TerrainManager { get { return null; } }
    public event System.EventHandler<TellaDor.Services.DeformableTerrains.DeformableTerrainService.TileModifiedEventArgs> TileModifiedTerrain;
    public event System.EventHandler<ParticlesData> Replay_ParticlesModify;
    public void ApplyReplayMessageDataToTerrain(int terrainId, int[] compressedData) { }
    public void RestoreTerrainInitialStatus() { }
    public void ApplyReplayMessageDataToParticles(ParticlesData data) { }
    public void ResetParticlesData() { }
    public void ParticlesPause(bool enable) { }
}
