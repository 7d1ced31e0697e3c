// Stand-in for Unity's ParticleSystem, Renderer, Mesh, Material and Graphics: they keep their state, and Graphics
// records what it is asked to draw.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isEmitting { get; private set; }

        public void Play() { isPlaying = isEmitting = true; }
        public void Stop() { isPlaying = isEmitting = false; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Mesh : Object { }

    public class Material : Object { }

    public static class Graphics
    {
        public struct Drawn
        {
            public Mesh mesh;
            public Material material;
            public Matrix4x4[] matrices;
            public int count;
        }

        public static readonly List<Drawn> Drawings = new List<Drawn>();

        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count)
        {
            Drawings.Add(new Drawn { mesh = mesh, material = material, matrices = (Matrix4x4[])matrices.Clone(), count = count });
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive); }
    }
}
