using System.Linq;
using UnityEngine;

/// <summary>Makes the creator of a descriptor.</summary>
public static class DescriptorCreators<TDescriptor, TCreator> where TCreator : IDescriptorCreator<TDescriptor>, new()
{
    /// <summary>The creator of the descriptor on a GameObject.</summary>
    public static TCreator Create(GameObject descriptorObject)
    {
        return CreateWithDescriptor(descriptorObject.GetComponent<TDescriptor>());
    }

    /// <summary>A creator for each descriptor on a GameObject and its active children, in their order.</summary>
    public static TCreator[] CreateWithChildrens(GameObject descriptorsObject)
    {
        return descriptorsObject.GetComponentsInChildren<TDescriptor>().Select(CreateWithDescriptor).ToArray();
    }

    public static TCreator CreateWithDescriptor(TDescriptor descriptor)
    {
        return new TCreator { Descriptor = descriptor };
    }
}
