// Stand-in for Unity's Animator: keeps the parameters that are set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) { _floats[name] = value; }
        public float GetFloat(string name) { float value; return _floats.TryGetValue(name, out value) ? value : 0f; }
    }
}
