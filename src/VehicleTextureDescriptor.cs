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
        private int? _objectPositionY;

        /// <summary>The height its settings chose; until they choose one, the height the pivot stands at.</summary>
        public int ObjectPositionY
        {
            get { return _objectPositionY ?? (Pivot != null ? Mathf.RoundToInt(Pivot.localPosition.y) : 0); }
            set { _objectPositionY = value; }
        }
    }

    public List<TransformPivot> TransformPivots = new List<TransformPivot>();
}
