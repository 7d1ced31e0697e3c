/*
 * Holds the bucket transform reference for a dumper.
 */
using UnityEngine;

public class DumperVPPDescriptor : MonoBehaviour
{
    public Transform BucketTransform;
}
