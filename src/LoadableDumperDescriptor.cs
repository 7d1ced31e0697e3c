/*
 * Extends the base vehicle descriptor with a single public Transform reference.
 */
using UnityEngine;

public class LoadableDumperDescriptor : BaseVehicleDescriptor
{
    public Transform raycastBackDumperPosition;
}
