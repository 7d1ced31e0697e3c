using UnityEngine;

/// <summary>The animator of a vehicle's rotating beacons.</summary>
public class RotaryLightsAnimationSync : MonoBehaviour
{
    public Animator RotaryLightAnimator;
}
