/*
 * Serializable trio of axis, piston and link transforms for one cylinder.
 */
using System;
using UnityEngine;

[Serializable]
public class HydraulicCylinder
{
    public Transform axis;
    public Transform piston;
    public Transform link;
}
