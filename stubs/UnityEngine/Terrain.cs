// Stand-in for Unity's terrain: a Terrain shows its TerrainData, a square heightmap of normalized heights ([y, x]).
using System;

namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }

    public class TerrainCollider : Collider
    {
    }

    public class TerrainData : Object
    {
        private float[,] _heights = new float[0, 0];

        /// <summary>
        /// Any value is used as given here and the old heights are dropped; Unity rounds the
        /// resolution to a power of two plus one within its limits.
        /// </summary>
        public int heightmapResolution { get { return _heights.GetLength(0); } set { _heights = new float[value, value]; } }
        public Vector3 size { get; set; }
        public Vector3 heightmapScale { get { return new Vector3(size.x / (heightmapResolution - 1), size.y, size.z / (heightmapResolution - 1)); } }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            var heights = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    heights[y, x] = _heights[yBase + y, xBase + x];
            return heights;
        }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); y++)
                for (int x = 0; x < heights.GetLength(1); x++)
                    _heights[yBase + y, xBase + x] = Math.Max(0f, Math.Min(1f, heights[y, x]));
        }

        /// <summary>A copy, as Instantiate makes of an asset.</summary>
        internal TerrainData Copy()
        {
            return new TerrainData { name = name, _heights = (float[,])_heights.Clone(), size = size };
        }
    }
}
