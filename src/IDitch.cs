/// <summary>An excavation whose progress is measured on a deformable terrain.</summary>
public interface IDitch
{
    /// <summary>Measures the soil that the excavation holds at the start, on the terrain that holds it.</summary>
    void InitializeDitch(AGXUnity.Model.DeformableTerrain deformableTerrain);
}
