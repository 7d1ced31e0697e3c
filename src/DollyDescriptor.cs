/*
 * Holds a list of dolly transforms, with no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class DollyDescriptor : MonoBehaviour
{
    public List<Transform> Dollies = new List<Transform>();
}
