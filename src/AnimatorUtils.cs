/*
 * Turns off an Animator's warning logging and ignores a null animator.
 */
using UnityEngine;

public static class AnimatorUtils
{
    public static void InitAnimatorWithoutWarnings(Animator animator)
    {
        if (animator != null)
        {
            animator.logWarnings = false;
        }
    }
}
