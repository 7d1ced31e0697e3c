using System.Collections.Generic;
using UnityEngine;

/// <summary>The tags of an object (more than Unity's one).</summary>
public class MultiTag : MonoBehaviour
{
    public List<Tags> Tags = new List<Tags>();

    public bool ContainsTag(Tags tag)
    {
        return Tags.Contains(tag);
    }
}
