/// <summary>
/// Contract for an object that wraps a settable descriptor of type TDescriptor.
/// </summary>
public interface IDescriptorCreator<TDescriptor>
{
    TDescriptor Descriptor { get; set; }
}
