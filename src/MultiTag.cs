/*
 * Holds a list of Tags values and checks whether one of them is present.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiTag : MonoBehaviour
{
    public List<Tags> Tags = new List<Tags>();

    public bool ContainsTag(Tags tag)
    {
        return Tags.Contains(tag);
    }
}
