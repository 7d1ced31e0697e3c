/*
 * Holds the Animator reference for a traffic vehicle's graphics.
 */
using UnityEngine;

public class JALTALORTrafficVehicleGraphicsDescriptor : MonoBehaviour
{
    public Animator VehicleAnimator;
}
