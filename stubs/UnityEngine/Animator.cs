// Stand-in for Unity's Animator: keeps the parameters that are set on it, by name or by the name's hash.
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
        public bool logWarnings { get; set; } = true;

        // No animation clips play here: each layer stays in its entry state
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        // The controller's layers are not known here
        public int GetLayerIndex(string layerName) { return -1; }

        public static int StringToHash(string name)
        {
            int hash = 0;
            foreach (char c in name) hash = unchecked(hash * 31 + c);
            return hash;
        }

        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();

        public void SetFloat(int id, float value) { _floats[id] = value; }
        public float GetFloat(int id) { float value; return _floats.TryGetValue(id, out value) ? value : 0f; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public void SetBool(string name, bool value) { _bools[StringToHash(name)] = value; }
        public bool GetBool(string name) { bool value; return _bools.TryGetValue(StringToHash(name), out value) && value; }
    }
}
