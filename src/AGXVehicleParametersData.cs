using System;

/// <summary>A vehicle kind's AGX settings: the terrain material it digs, and whether trenches keep their walls.</summary>
[Serializable]
public class AGXVehicleParametersData
{
    public AGXUnity.Model.DeformableTerrainMaterial DeformableTerrainMaterial;
    public bool EnableMaterialTrenchProperties;
}
