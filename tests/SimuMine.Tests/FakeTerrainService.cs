using System.Collections.Generic;
using AGXUnity.Collide;
using AGXUnity.Model;
using TellaDor.Services;

/// <summary>The terrain service the scene's terrain parts wait for: its terrains, and Ready() to say it is ready.</summary>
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
    public void Ready() { IsServiceReady = true; OnServiceReady?.Invoke(this); }
}
