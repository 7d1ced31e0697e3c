/// <summary>What builds a part from its descriptor.</summary>
public interface IDescriptorCreator<TDescriptor>
{
    TDescriptor Descriptor { get; set; }
}
