/*
 * Unity component referencing a vehicle object and its list of rotating lights.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleLightsDescriptor : MonoBehaviour
{
    public List<GameObject> RotatingLights = new List<GameObject>();
    public GameObject Vehicle;
}
