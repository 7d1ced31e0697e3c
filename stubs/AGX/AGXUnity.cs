// Stand-in for AGX Dynamics for Unity (AGXUnity): component names the project uses; no physics.
using UnityEngine;

namespace AGXUnity
{
    public class ScriptComponent : MonoBehaviour { }
}

namespace AGXUnity.Model
{
    public class DeformableTerrain : AGXUnity.ScriptComponent { }
}
