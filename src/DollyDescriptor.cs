using System.Collections.Generic;
using UnityEngine;

/// <summary>The dollies of a trailer, which the replay records.</summary>
public class DollyDescriptor : MonoBehaviour
{
    public List<Transform> Dollies = new List<Transform>();
}
