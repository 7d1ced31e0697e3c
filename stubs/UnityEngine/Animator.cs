// Stand-in for Unity's Animator: keeps the parameters that are set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int shortNameHash;
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        public int layerCount { get; set; } = 1;

        // No animation clips play here: each layer stays in its entry state
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { _floats[name] = value; }
        public float GetFloat(string name) { float value; return _floats.TryGetValue(name, out value) ? value : 0f; }
    }
}
