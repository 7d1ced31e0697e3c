/// <summary>
/// Null checks that also count destroyed Unity objects as null, because their overloaded equality
/// reports null while the reference is still set.
/// </summary>
public static class ObjectUtil
{
    public static bool IsNull(this object obj)
    {
        UnityEngine.Object unityObject = obj as UnityEngine.Object;
        return obj == null || (!ReferenceEquals(unityObject, null) && unityObject == null);
    }

    public static bool IsNotNull(this object obj)
    {
        return !IsNull(obj);
    }
}
