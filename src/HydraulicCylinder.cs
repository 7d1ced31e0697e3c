using System;
using UnityEngine;

/// <summary>A hydraulic cylinder of a vehicle's model: its body's axis, its piston and the link it pushes.</summary>
[Serializable]
public class HydraulicCylinder
{
    public Transform axis;
    public Transform piston;
    public Transform link;
}
