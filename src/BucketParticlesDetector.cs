/*
 * Detector subclass whose Start runs only its empty Initialize and skips the inherited terrain
 * search.
 */
using AGXUnity;
using UnityEngine;

public class BucketParticlesDetector : AGXParticlesDetector
{

    void Start()
    {
        Initialize();
    }
    public override void Initialize()
    {
    }
}
