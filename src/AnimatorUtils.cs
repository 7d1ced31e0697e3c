using UnityEngine;

public static class AnimatorUtils
{
    /// <summary>An animator that does not warn about parameters its controller lacks.</summary>
    public static void InitAnimatorWithoutWarnings(Animator animator)
    {
        if (animator != null)
        {
            animator.logWarnings = false;
        }
    }
}
