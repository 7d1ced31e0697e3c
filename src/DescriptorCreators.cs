/// <summary>Makes the creator of a descriptor.</summary>
public static class DescriptorCreators<TDescriptor, TCreator> where TCreator : IDescriptorCreator<TDescriptor>, new()
{
    public static TCreator CreateWithDescriptor(TDescriptor descriptor)
    {
        return new TCreator { Descriptor = descriptor };
    }
}
