// Stand-in for Unity's ParticleSystem, Renderer, Mesh, Material and Graphics: they keep their state, and Graphics
// records what it is asked to draw.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    /// <summary>
    /// A particle system: it emits while playing; once stopped it still plays while particles it emitted live (the host
    /// sets them with SetParticles). Its modules are views that write back to it.
    /// </summary>
    public class ParticleSystem : Component
    {
        private bool _playing;
        private Particle[] _particles = new Particle[0];
        private Vector3 _shapePosition = Vector3.zero;
        private Vector3 _shapeScale = Vector3.one;
        private bool _emissionEnabled = true;
        private MinMaxCurve _startSpeed = 5f;
        private MinMaxCurve _startSize = 1f;
        private MinMaxCurve _startLifetime = 5f;
        private MinMaxGradient _startColor = Color.white;

        public struct Particle
        {
            public float startSize;
            public Vector3 position;
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant;
            public float constantMin;
            public float constantMax;

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve { constant = constant, constantMin = constant, constantMax = constant }; }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient { color = color }; }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;
            internal ShapeModule(ParticleSystem system) { _system = system; }

            public Vector3 position { get { return _system._shapePosition; } set { _system._shapePosition = value; } }
            public Vector3 scale { get { return _system._shapeScale; } set { _system._shapeScale = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }

            public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }

            public MinMaxCurve startSpeed { get { return _system._startSpeed; } set { _system._startSpeed = value; } }
            public MinMaxCurve startSize { get { return _system._startSize; } set { _system._startSize = value; } }
            public MinMaxCurve startLifetime { get { return _system._startLifetime; } set { _system._startLifetime = value; } }
            public float startLifetimeMultiplier { get { return _system._startLifetime.constant; } set { _system._startLifetime.constant = value; } }
            public MinMaxGradient startColor { get { return _system._startColor; } set { _system._startColor = value; } }
        }

        public ShapeModule shape { get { return new ShapeModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public MainModule main { get { return new MainModule(this); } }

        public bool isEmitting { get; private set; }
        public bool isPlaying { get { return _playing || (!isEmitting && _particles.Length > 0 && _stoppedEmitting); } }
        public int particleCount { get { return _particles.Length; } }

        private bool _stoppedEmitting;

        public void Play() { _playing = isEmitting = true; _stoppedEmitting = false; }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            _playing = isEmitting = false;
            _stoppedEmitting = stopBehavior == ParticleSystemStopBehavior.StopEmitting;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) _particles = new Particle[0];
        }

        public int GetParticles(Particle[] particles)
        {
            int count = System.Math.Min(particles.Length, _particles.Length);
            System.Array.Copy(_particles, particles, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            _particles = new Particle[size];
            System.Array.Copy(particles, _particles, size);
        }
    }

    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;
        /// <summary>The renderer's own material, made on first use.</summary>
        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
        /// <summary>
        /// material and sharedMaterial are separate here: a first use of material makes a blank
        /// Material and neither setter changes the other, unlike Unity, where material clones the
        /// shared material and becomes it.
        /// </summary>
        public Material sharedMaterial { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public enum LineAlignment { View, TransformZ }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public LineAlignment alignment { get; set; }
        public int positionCount { get { return _positions.Length; } set { System.Array.Resize(ref _positions, value); } }

        public int GetPositions(Vector3[] positions) { int n = System.Math.Min(positions.Length, _positions.Length); System.Array.Copy(_positions, positions, n); return n; }
        public void SetPositions(Vector3[] positions) { System.Array.Copy(positions, _positions, System.Math.Min(positions.Length, _positions.Length)); }
    }

    public class Mesh : Object { }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Vector2 mainTextureOffset { get; set; }

        public void SetColor(string name, Color value) { _colors[name] = value; }
        public Color GetColor(string name) { Color value; return _colors.TryGetValue(name, out value) ? value : Color.white; }
    }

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
            // submeshIndex is dropped and count is not checked, unlike Unity, which draws at most
            // 1023 instances; the matrices are cloned so the caller's later edits leave the record
            // as it was.
            Drawings.Add(new Drawn { mesh = mesh, material = material, matrices = (Matrix4x4[])matrices.Clone(), count = count });
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so maxInclusive itself is never returned, unlike Unity's float
        /// Range, which can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive); }
    }
}
