using UnityEngine;

public static class NetGameObjectUtils
{
    /// <summary>Makes a GameObject part of a networked object (its child, if it is not already under it).</summary>
    public static void AddNetChild(GameObject parent, GameObject child, bool worldPositionStays)
    {
        if (!child.transform.IsChildOf(parent.transform))
        {
            child.transform.SetParent(parent.transform, worldPositionStays);
        }
    }
}
