/*
 * Unity component listing transform pivots, each of which may have an explicitly set whole-number
 * Y position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VehicleTextureDescriptor : MonoBehaviour
{
    [Serializable]
    public class TransformPivot
    {
        public Transform Pivot;
        private int? _objectPositionY;

        public int ObjectPositionY
        {
            // Without a set value, this reads the pivot's current local Y rounded to an int (1.6
            // gives 2), or 0 when there is no pivot.
            get { return _objectPositionY ?? (Pivot != null ? Mathf.RoundToInt(Pivot.localPosition.y) : 0); }
            set { _objectPositionY = value; }
        }

        public bool HasObjectPositionY { get { return _objectPositionY.HasValue; } }
    }

    public List<TransformPivot> TransformPivots = new List<TransformPivot>();
}
