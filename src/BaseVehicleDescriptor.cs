using UnityEngine;

/// <summary>Base of the components that describe a part of a vehicle's model for the code that uses it.</summary>
public abstract class BaseVehicleDescriptor : MonoBehaviour
{
}
