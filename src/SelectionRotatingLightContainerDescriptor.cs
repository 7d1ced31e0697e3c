/*
 * Holds a list of transforms for selection rotating light containers.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectionRotatingLightContainerDescriptor : MonoBehaviour
{
    public List<Transform> selectionRotatingLightContainers = new List<Transform>();
}
