/*
 * Applies each descriptor pivot's explicitly set local Y position, leaving X and Z unchanged.
 * Descriptor must be assigned before InitializeCreator runs, and the mode argument is not used.
 */
using TellaDor.SimulatorModes;
using UnityEngine;

public class VehicleTextureCreator<TDescriptor> : IDescriptorCreator<TDescriptor> where TDescriptor : VehicleTextureDescriptor
{
    public TDescriptor Descriptor { get; set; }

    public void InitializeCreator(Mode mode)
    {
        SetSettings();
    }

    public void SetSettings()
    {
        foreach (VehicleTextureDescriptor.TransformPivot pivot in Descriptor.TransformPivots)
        {
            if (pivot.Pivot != null && pivot.HasObjectPositionY)
            {
                Vector3 position = pivot.Pivot.localPosition;
                pivot.Pivot.localPosition = new Vector3(position.x, pivot.ObjectPositionY, position.z);
            }
        }
    }
}
