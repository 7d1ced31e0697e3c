/// <summary>
/// Contract for setting up a ditch on a given AGX deformable terrain.
/// </summary>
public interface IDitch
{
    void InitializeDitch(AGXUnity.Model.DeformableTerrain deformableTerrain);
}
