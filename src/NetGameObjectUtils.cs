/*
 * Reparents a child under a parent unless it already sits anywhere beneath it.
 */
using UnityEngine;

public static class NetGameObjectUtils
{
    public static void AddNetChild(GameObject parent, GameObject child, bool worldPositionStays)
    {
        // IsChildOf is also true for the object itself, so passing the same object as both
        // arguments does nothing.
        if (!child.transform.IsChildOf(parent.transform))
        {
            child.transform.SetParent(parent.transform, worldPositionStays);
        }
    }
}
