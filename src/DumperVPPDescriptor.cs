using UnityEngine;

/// <summary>A dumper's bed, in Vehicle Physics Pro's model.</summary>
public class DumperVPPDescriptor : MonoBehaviour
{
    public Transform BucketTransform;
}
