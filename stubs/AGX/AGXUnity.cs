// Stand-in for AGX Dynamics for Unity (AGXUnity): the components the project uses, keeping their state; no physics solver.
using UnityEngine;

namespace AGXUnity
{
    /// <summary>An AGX component: Initialize runs once, on Start or when another part asks for it initialized.</summary>
    public class ScriptComponent : MonoBehaviour
    {
        private bool _initialized;

        protected virtual bool Initialize() { return true; }

        public bool InitializeCallback()
        {
            if (!_initialized) _initialized = Initialize();
            return _initialized;
        }

        protected void Start() { InitializeCallback(); }

        /// <summary>
        /// This stub returns the first T on the GameObject even when its Initialize gives false;
        /// AGXUnity initializes this component itself and returns null on failure.
        /// </summary>
        public T GetInitialized<T>() where T : ScriptComponent
        {
            var component = GetComponent<T>();
            if (component != null) component.InitializeCallback();
            return component;
        }

        public agxSDK.Simulation GetSimulation()
        {
            return Simulation.Instance.Native;
        }
    }

    /// <summary>The scene's AGX simulation: one a scene, made on first use, stepped by the host inside the fixed step.</summary>
    public class Simulation : ScriptComponent
    {
        private static Simulation _instance;

        static Simulation()
        {
            Host.Cleared += () => _instance = null;
            Host.PhysicsStep += () => { if (_instance != null) _instance.DoStep(); };
        }

        public static Simulation Instance
        {
            get
            {
                if (_instance == null) _instance = new GameObject("AGXUnity.Simulation").AddComponent<Simulation>();
                return _instance;
            }
        }

        public agxSDK.Simulation Native { get; } = new agxSDK.Simulation();
        public ContactEventHandler ContactCallbacks { get; } = new ContactEventHandler();
        public StepCallbackFunctions StepCallbacks { get; } = new StepCallbackFunctions();

        /// <summary>
        /// The physics step: contacts of removed particles end, contact callbacks fire, the terrains step (SimulationPost
        /// sees their modified vertices), each terrain shows its heights, then PostStepForward.
        /// </summary>
        private void DoStep()
        {
            var terrain = FindAnyObjectByType<AGXUnity.Model.DeformableTerrain>();
            Native.getSpace().Step(terrain != null ? terrain.Native.getSoilSimulationInterface().getGranularBodySystem() : null);
            ContactCallbacks.Step();
            var terrains = FindObjectsOfType<AGXUnity.Model.DeformableTerrain>();
            foreach (var deformable in terrains) deformable.Native.Step();
            if (StepCallbacks.SimulationPost != null)
                foreach (StepCallbackFunctions.StepCallbackDef callback in StepCallbacks.SimulationPost.GetInvocationList())
                {
                    try { callback(); }
                    catch (System.Exception e) { Debug.LogException(e); }
                }
            foreach (var deformable in terrains) deformable.UpdateHeights();
            if (StepCallbacks.PostStepForward == null) return;
            foreach (StepCallbackFunctions.StepCallbackDef callback in StepCallbacks.PostStepForward.GetInvocationList())
            {
                try { callback(); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
        }
    }

    public class StepCallbackFunctions
    {
        public delegate void StepCallbackDef();

        public StepCallbackDef PostStepForward;
        public StepCallbackDef SimulationPost;
    }

    /// <summary>A float that AGX computes or the user sets.</summary>
    public class FloatValue
    {
        public float Value { get; set; }
    }

    public class MassProperties
    {
        public FloatValue Mass { get; } = new FloatValue();

        /// <summary>Takes the mass that AGX computed for the body.</summary>
        public void SetDefaultCalculated(agx.RigidBody native)
        {
            // Only the mass is taken here, and it overwrites Value; AGXUnity also takes the
            // computed inertia and centre of mass.
            if (native != null) Mass.Value = (float)native.Mass;
        }
    }

    public class RigidBody : ScriptComponent
    {
        public agx.RigidBody Native { get; } = new agx.RigidBody();
        public MassProperties MassProperties { get; } = new MassProperties();
        public agx.RigidBody.MotionControl MotionControl
        {
            get { return Native.getMotionControl(); }
            set { Native.setMotionControl(value); }
        }
        /// <summary>Set by the host: what the solver would compute.</summary>
        public Vector3 LinearVelocity { get; set; }
        public Vector3 AngularVelocity { get; set; }
    }
}

namespace AGXUnity
{
    public class ContactMaterial : ScriptableObject
    {
        public Vector2 FrictionCoefficients { get; set; }
        public Vector2 SurfaceViscosity { get; set; }
    }

    public class ContactMaterialEntry
    {
        public ContactMaterial ContactMaterial;
        public bool IsOriented { get; set; }
        public GameObject ReferenceObject { get; set; }
    }

    public class ContactMaterialManager : ScriptComponent
    {
        private readonly System.Collections.Generic.List<ContactMaterialEntry> _entries = new System.Collections.Generic.List<ContactMaterialEntry>();

        public ContactMaterialEntry[] ContactMaterialEntries { get { return _entries.ToArray(); } }

        public void Add(ContactMaterialEntry entry) { _entries.Add(entry); }
    }
}

namespace AGXUnity.Collide
{
    public abstract class Shape : ScriptComponent
    {
        public agxCollide.Geometry NativeGeometry { get; } = new agxCollide.Geometry();
        public AGXUnity.RigidBody RigidBody { get { return GetComponentInParent<AGXUnity.RigidBody>(); } }
    }

    public class Box : Shape
    {
        public Vector3 HalfExtents { get; set; } = new Vector3(0.5f, 0.5f, 0.5f);
    }

    public class Cylinder : Shape
    {
        public float Height { get; set; } = 1f;
        public float Radius { get; set; } = 0.5f;
    }

    public class HeightField : Shape { }
}

namespace AGXUnity.Utils
{
    public static class Extensions
    {
        /// <summary>The 32-bit FNV-1a hash of the string's characters.</summary>
        public static uint To32BitFnv1aHash(this string text)
        {
            uint hash = 2166136261;
            foreach (char c in text)
            {
                hash ^= System.Convert.ToByte(c);
                hash *= 16777619;
            }
            return hash;
        }

        /// <summary>Unity's left-handed frame to AGX's right-handed one: x is mirrored.</summary>
        public static agx.Vec3 ToHandedVec3(this Vector3 v) { return new agx.Vec3(-v.x, v.y, v.z); }
        public static agx.Quat ToHandedQuat(this Quaternion q) { return new agx.Quat(-q.x, q.y, q.z, -q.w); }

        public static T GetInitializedComponent<T>(this GameObject gameObject) where T : ScriptComponent
        {
            var component = gameObject.GetComponent<T>();
            return component != null ? component.GetInitialized<T>() : null;
        }
    }
}

namespace AGXUnity.Model
{
    public class DeformableTerrainMaterial : ScriptableObject { }

    /// <summary>AGX's deformable terrain over a Unity Terrain: each step it writes its modified heights into the TerrainData.</summary>
    public class DeformableTerrain : AGXUnity.ScriptComponent
    {
        private readonly agxTerrain.TerrainProperties _properties = new agxTerrain.TerrainProperties();
        private readonly System.Collections.Generic.List<DeformableTerrainShovel> _shovels = new System.Collections.Generic.List<DeformableTerrainShovel>();
        private float[,] _initialHeights;

        public agxTerrain.Terrain Native { get; } = new agxTerrain.Terrain();
        public DeformableTerrainMaterial TerrainMaterial { get; set; }
        public TerrainData TerrainData { get { var terrain = GetComponent<Terrain>(); return terrain != null ? terrain.terrainData : null; } }
        public System.Collections.Generic.IReadOnlyList<DeformableTerrainShovel> Shovels { get { return _shovels; } }

        public agxTerrain.SoilSimulationInterface GetSoilSimulationInterface() { return Native.getSoilSimulationInterface(); }
        public agxTerrain.TerrainProperties GetProperties() { return _properties; }

        public bool Add(DeformableTerrainShovel shovel)
        {
            if (_shovels.Contains(shovel)) return false;
            _shovels.Add(shovel);
            return true;
        }

        // As AGX's components do, the terrain joins the scene's simulation (made on first use)
        protected override bool Initialize()
        {
            Simulation.Instance.InitializeCallback();
            var data = TerrainData;
            if (data != null) _initialHeights = data.GetHeights(0, 0, data.heightmapResolution, data.heightmapResolution);
            return true;
        }

        /// <summary>Back to the heights the terrain started with.</summary>
        public void ResetHeights()
        {
            InitializeCallback();
            Native.ClearHeights();
            if (_initialHeights != null) TerrainData.SetHeights(0, 0, _initialHeights);
        }

        // AGX grid vertex (i, j) is the Unity heightmap's [res - j - 1, res - i - 1], in heightmapScale.y units
        internal void UpdateHeights()
        {
            var data = TerrainData;
            if (data == null || Native.getModifiedVertices().Count == 0) return;
            InitializeCallback();
            int resolution = data.heightmapResolution;
            var heights = data.GetHeights(0, 0, resolution, resolution);
            foreach (var vertex in Native.getModifiedVertices())
                heights[resolution - vertex.y - 1, resolution - vertex.x - 1] = (float)(Native.getHeight(vertex) / data.heightmapScale.y);
            data.SetHeights(0, 0, heights);
        }
    }

    public class DeformableTerrainShovel : AGXUnity.ScriptComponent
    {
        public agxTerrain.Shovel Native { get; } = new agxTerrain.Shovel();
    }
}

namespace AGXUnity.Rendering
{
    /// <summary>
    /// This stub renders nothing, unlike AGXUnity's renderer, which draws the terrain's soil
    /// particles.
    /// </summary>
    public class DeformableTerrainParticleRenderer : AGXUnity.ScriptComponent { }
}
