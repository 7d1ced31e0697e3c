/*
 * Serializable pair of an AGX terrain material and a trench-properties flag.
 */
using System;

[Serializable]
public class AGXVehicleParametersData
{
    public AGXUnity.Model.DeformableTerrainMaterial DeformableTerrainMaterial;
    public bool EnableMaterialTrenchProperties;
}
