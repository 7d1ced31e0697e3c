/*
 * Builds creator objects of type TCreator around descriptor components on a GameObject by setting
 * each new creator's Descriptor property.
 */
using System.Linq;
using UnityEngine;

public static class DescriptorCreators<TDescriptor, TCreator> where TCreator : IDescriptorCreator<TDescriptor>, new()
{
    public static TCreator Create(GameObject descriptorObject)
    {
        return CreateWithDescriptor(descriptorObject.GetComponent<TDescriptor>());
    }

    public static TCreator[] CreateWithChildrens(GameObject descriptorsObject)
    {
        // GetComponentsInChildren searches the object itself and its active descendants, and
        // returns an empty array when none has the descriptor.
        return descriptorsObject.GetComponentsInChildren<TDescriptor>().Select(CreateWithDescriptor).ToArray();
    }

    public static TCreator CreateWithDescriptor(TDescriptor descriptor)
    {
        return new TCreator { Descriptor = descriptor };
    }
}
