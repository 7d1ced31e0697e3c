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

        /// <summary>The physics step: contacts of removed particles end, contact callbacks fire, then PostStepForward.</summary>
        private void DoStep()
        {
            var terrain = FindAnyObjectByType<AGXUnity.Model.DeformableTerrain>();
            Native.getSpace().Step(terrain != null ? terrain.Native.getSoilSimulationInterface().getGranularBodySystem() : null);
            ContactCallbacks.Step();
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

    public class Box : Shape { }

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
    public class DeformableTerrain : AGXUnity.ScriptComponent
    {
        public agxTerrain.Terrain Native { get; } = new agxTerrain.Terrain();

        public agxTerrain.SoilSimulationInterface GetSoilSimulationInterface() { return Native.getSoilSimulationInterface(); }
    }

    public class DeformableTerrainShovel : AGXUnity.ScriptComponent
    {
        public agxTerrain.Shovel Native { get; } = new agxTerrain.Shovel();
    }
}
