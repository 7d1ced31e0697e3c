// Stand-in for AGX Dynamics for Unity (AGXUnity): the components the project uses, keeping their state; no physics solver.
using UnityEngine;

namespace AGXUnity
{
    public class ScriptComponent : MonoBehaviour
    {
        public T GetInitialized<T>() where T : ScriptComponent
        {
            return GetComponent<T>();
        }

        protected agxSDK.Simulation GetSimulation()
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
            Host.PhysicsStep += () => { if (_instance != null) _instance.ContactCallbacks.Step(); };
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
    }

    /// <summary>A float that AGX computes or the user sets.</summary>
    public class FloatValue
    {
        public float Value { get; set; }
    }

    public class MassProperties
    {
        public FloatValue Mass { get; } = new FloatValue();
    }

    public class RigidBody : ScriptComponent
    {
        public MassProperties MassProperties { get; } = new MassProperties();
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
    }
}

namespace AGXUnity.Utils
{
    // The project imports this namespace; its helpers come with the parts that call them.
    internal static class NamespaceMarker { }
}

namespace AGXUnity.Model
{
    public class DeformableTerrain : AGXUnity.ScriptComponent { }
}
