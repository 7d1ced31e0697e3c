/*
 * Holds one Animator reference for rotary lights, with no behaviour.
 */
using UnityEngine;

public class RotaryLightsAnimationSync : MonoBehaviour
{
    public Animator RotaryLightAnimator;
}
