/// <summary>
/// Linear remapping, where Scale(5, 0, 10, 0, 100) gives 50 and equal inMin and inMax divide by
/// zero, plus approximate float equality.
/// </summary>
public static class MathUtils
{
    public static float Scale(float value, float inMin, float inMax, float outMin, float outMax)
    {
        return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
    }

    public static bool AreEquals(float a, float b)
    {
        return UnityEngine.Mathf.Approximately(a, b);
    }
}
