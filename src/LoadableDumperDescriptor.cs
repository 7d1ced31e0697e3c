using UnityEngine;

/// <summary>A dumper that loads cargo: where the back of its bed is.</summary>
public class LoadableDumperDescriptor : BaseVehicleDescriptor
{
    public Transform raycastBackDumperPosition;
}
