/*
 * Turns the pair of track inputs into wheel steering by setting positions on the wheel joints'
 * lock controllers. Front joints get the negated value and back joints the value itself, so front
 * and back wheels on a side steer opposite ways.
 */
using AGXUnity;
using UnityEngine;

public class ExcavatorWheelsSteering : MonoBehaviour
{
    public Constraint[] leftFrontCylindricalJoint;
    public Constraint[] leftbackCylindricalJoint;
    public Constraint[] rightFrontCylindricalJoint;
    public Constraint[] rightbackCylindricalJoint;
    [Range(0, 1)] public float wheelSteerMod = 1;

    private void SetLeftSteer(float value)
    {
        foreach (var leftWheel in leftFrontCylindricalJoint)
        {
            // Uses the second LockController on each joint, so every joint needs at least two.
            leftWheel.GetComponents<AGXUnity.LockController>()[1].Position = -value;
        }

        foreach (var leftWheel in leftbackCylindricalJoint)
        {
            leftWheel.GetComponents<AGXUnity.LockController>()[1].Position = value;
        }
    }

    private void SetRightSteer(float value)
    {
        foreach (var rightWheel in rightFrontCylindricalJoint)
        {
            rightWheel.GetComponents<AGXUnity.LockController>()[1].Position = -value;
        }

        foreach (var rightWheel in rightbackCylindricalJoint)
        {
            rightWheel.GetComponents<AGXUnity.LockController>()[1].Position = value;
        }
    }

    /// <summary>
    /// Equal magnitudes with opposite signs steer by the positive input (left -1, right 1 gives
    /// left 1, right -1). Unequal magnitudes with a zero side, or opposite signs, give left 1,
    /// right -1. Everything else centres the wheels.
    /// </summary>
    public void SelectSteerDirection(float left, float right)
    {
        var leftSign = Mathf.Sign(left);
        var rightSign = Mathf.Sign(right);
        var leftAbs = Mathf.Abs(left);
        var rightAbs = Mathf.Abs(right);
        var absDifference = leftAbs - rightAbs;

        if (absDifference != 0)
        {
            // Both sides non-zero with the same sign but different magnitudes keep the wheels
            // straight.
            if (rightSign == leftSign && left != 0 && right != 0)
            {
                SetLeftSteer(0);
                SetRightSteer(0);
                return;
            }

            if (absDifference > 0)
            {
                SetLeftSteer(1);
                SetRightSteer(-1);

            }
            else
            {
                SetLeftSteer(1);
                SetRightSteer(-1);
            }
        }
        else if (absDifference == 0 && leftSign != rightSign)
        {
            if (rightSign > 0)
            {
                SetLeftSteer(right);
                SetRightSteer(-right);
            }
            else
            {
                SetLeftSteer(left);
                SetRightSteer(-left);
            }
        }
        else
        {
            // Equal magnitudes with equal signs, including both at zero, centre the wheels.
            SetLeftSteer(0);
            SetRightSteer(0);
        }
    }
}
