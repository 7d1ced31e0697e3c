/*
 * Sets steering joint targets for the wheel sets on both sides. Gentle turns set every joint to
 * the negated stick value. Spins set fixed targets of plus or minus 1, with front joints opposite
 * to back ones. Zero input recenters them.
 */
using System;
using UnityEngine;
using AGXUnity;
using AGXUnity.Utils;
using Rewired;
using VehicleDynamics;

[Serializable]
public class WheelSide
{
    public Constraint[] frontJoints;
    public Constraint[] backJoints;

    
    /// <summary>
    /// Writes the second LockController on each joint, so every joint needs at least two.
    /// </summary>
    public void SetSteer(float value, bool isLowTurning)
    {
        float frontValue = isLowTurning ? value : -value;
        float backValue = value;

        foreach (Constraint fron in frontJoints)
        {
            var locks = fron.GetComponents<LockController>();
            locks[1].Position = frontValue;
        }

        foreach (var back in backJoints)
        {
            var locks = back.GetComponents<LockController>();
            locks[1].Position = backValue;
        }
    }

    public void ResetSteer()
    {
        SetSteer(0f,false);
    }
}

public class DozerWheelsSteering : MonoBehaviour
{
    public WheelSide leftSide;
    public WheelSide rightSide;
    
    public void SelectSteerDirection(float sidewaysInput, bool isLowTurning)
    {
        if (sidewaysInput != 0)
        {
            leftSide.SetSteer(isLowTurning ? -sidewaysInput : 1f, isLowTurning);
            rightSide.SetSteer(isLowTurning ? -sidewaysInput : -1f, isLowTurning);
        }
        else
        {
            leftSide.ResetSteer();
            rightSide.ResetSteer();
        }
    }
}
