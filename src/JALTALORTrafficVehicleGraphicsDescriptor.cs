using UnityEngine;

/// <summary>The animated model of a traffic vehicle (a cyclist, a motorbike...).</summary>
public class JALTALORTrafficVehicleGraphicsDescriptor : MonoBehaviour
{
    public Animator VehicleAnimator;
}
