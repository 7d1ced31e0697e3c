/*
 * Inspector-held references to a backhoe loader's axis transforms, bellcrank linkages and
 * hydraulic cylinders, with no behaviour of its own.
 */
using UnityEngine;

public class BackhoeLoaderDescriptor : MonoBehaviour
{
    public Transform ExcavatorBoomAxis;
    public Transform ExcavatorBucketAxis;
    public Transform ExcavatorSideshiftAxis;
    public Transform ExcavatorStickAxis;
    public Transform ExcavatorSwingAxis;
    public Transform LeftStabilizerAxis;
    public Transform RightStabilizerAxis;
    public Transform LoaderBoomAxis;
    public Transform LoaderBucketAxis;
    /// <summary>
    /// Each linkage and cylinder is created at declaration, so its nested transform fields can be
    /// reached before the inspector assigns them.
    /// </summary>
    public Bellcrank ExcavatorBellcrank = new Bellcrank();
    public Bellcrank LoaderBoomBellcrank = new Bellcrank();
    public Bellcrank LoaderShovelBellcrank = new Bellcrank();
    public HydraulicCylinder ExcavatorBucketCylinder = new HydraulicCylinder();
    public HydraulicCylinder ExcavatorStickCylinder = new HydraulicCylinder();
    public HydraulicCylinder ExcavatorSwingCylinder = new HydraulicCylinder();
    public HydraulicCylinder LoaderBoomCylinder = new HydraulicCylinder();
    public HydraulicCylinder LoaderBucketCylinder = new HydraulicCylinder();
}
