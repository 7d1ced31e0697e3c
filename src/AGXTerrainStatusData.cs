using UnityEngine;

/// <summary>
/// Data package that stores the terrainId of the deformable terrain and the current vertices of the terrain itself.
/// </summary>
public class AGXTerrainStatusData
{
    public int terrainId;
    public byte[] modifiedVertices;

    /// <summary>
    /// The finalizer only drops the array reference and frees nothing else.
    /// </summary>
    ~AGXTerrainStatusData()
    {
        modifiedVertices = null;
    }
}
