using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Parts of a vehicle's model set by position: each pivot's height, as its settings choose.</summary>
public class VehicleTextureDescriptor : MonoBehaviour
{
    [Serializable]
    public class TransformPivot
    {
        public Transform Pivot;

        public int ObjectPositionY { get; set; }
    }

    public List<TransformPivot> TransformPivots = new List<TransformPivot>();
}
