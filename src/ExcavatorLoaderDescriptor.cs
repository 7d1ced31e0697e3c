/*
 * Inspector references for an excavator loader's boom, arm, swing and bucket axes and its four
 * hydraulic cylinders, each created at declaration.
 */
using UnityEngine;

public class ExcavatorLoaderDescriptor : MonoBehaviour
{
    public Transform boomAxis;
    public Transform rearBucketAxis;
    public Transform frontBucketAxis;
    public Transform armAxis;
    public Transform swingAxis;
    public HydraulicCylinder boomToArmUpCylinder = new HydraulicCylinder();
    public HydraulicCylinder boomToArmDownCylinder = new HydraulicCylinder();
    public HydraulicCylinder boomToSwingCylinder = new HydraulicCylinder();
    public HydraulicCylinder bucketToBoomCylinder = new HydraulicCylinder();
}
