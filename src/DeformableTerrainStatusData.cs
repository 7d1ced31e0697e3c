public class DeformableTerrainStatusData
{
    /// <summary>
    /// Terrain vertexes in an int array.
    /// </summary>
    public int[] VertexesCompressed;

    /// <summary>
    /// The finalizer only drops the array reference and frees nothing else.
    /// </summary>
    ~DeformableTerrainStatusData()
    {
        VertexesCompressed = null;
    }
}
