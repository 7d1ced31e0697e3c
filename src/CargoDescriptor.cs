using UnityEngine;

/// <summary>A cargo piece of a vehicle's model.</summary>
public class CargoDescriptor : MonoBehaviour
{
}
