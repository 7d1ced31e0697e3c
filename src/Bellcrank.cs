using System;
using UnityEngine;

/// <summary>A bellcrank of a loader's model: its axis, its front and the bucket's axis and link it moves.</summary>
[Serializable]
public class Bellcrank
{
    public Transform axis;
    public Transform front;
    public Transform bucketAxis;
    public Transform bucketLink;
}
