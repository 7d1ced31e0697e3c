using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    /// <summary>The transforms of an object that its replay records and plays back.</summary>
    public class MultipleTransformsDescriptor : MonoBehaviour
    {
        public List<Transform> transforms = new List<Transform>();
    }
}
