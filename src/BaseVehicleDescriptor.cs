/*
 * Empty abstract MonoBehaviour that vehicle descriptor components derive from.
 */
using UnityEngine;

public abstract class BaseVehicleDescriptor : MonoBehaviour
{
}
