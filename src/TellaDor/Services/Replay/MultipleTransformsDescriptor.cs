/*
 * Lets a scene object list a set of transforms in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class MultipleTransformsDescriptor : MonoBehaviour
    {
        public List<Transform> transforms = new List<Transform>();
    }
}
