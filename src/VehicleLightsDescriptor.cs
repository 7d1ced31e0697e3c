using System.Collections.Generic;
using UnityEngine;

/// <summary>A vehicle's lights: its rotating beacons, and the vehicle they belong to.</summary>
public class VehicleLightsDescriptor : MonoBehaviour
{
    public List<GameObject> RotatingLights = new List<GameObject>();
    public GameObject Vehicle;
}
