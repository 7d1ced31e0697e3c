using System.Collections.Generic;
using UnityEngine;

/// <summary>Where a vehicle's model holds its rotating beacons.</summary>
public class SelectionRotatingLightContainerDescriptor : MonoBehaviour
{
    public List<Transform> selectionRotatingLightContainers = new List<Transform>();
}
