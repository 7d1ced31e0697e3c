/*
 * Serializable group of four transforms that make up one bellcrank linkage.
 */
using System;
using UnityEngine;

[Serializable]
public class Bellcrank
{
    public Transform axis;
    public Transform front;
    public Transform bucketAxis;
    public Transform bucketLink;
}
