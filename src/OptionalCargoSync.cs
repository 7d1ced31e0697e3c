using UnityEngine;

/// <summary>A vehicle whose optional cargo pieces are set per session.</summary>
public class OptionalCargoSync : MonoBehaviour
{
}
