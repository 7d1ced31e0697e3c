/*
 * Exposes the chassis transform for components that look up this descriptor.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class ChasisDescriptor : BaseVehicleDescriptor
{
    public Transform chasis;
}
