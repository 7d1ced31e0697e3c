using TellaDor.SimulatorModes;

namespace TellaDor.Graphics
{
    /// <summary>Shifts a descriptor's texture by its offset.</summary>
    public class OffsetTextureCreator : IDescriptorCreator<OffsetTextureDescriptor>
    {
        public OffsetTextureDescriptor Descriptor { get; set; }

        public void InitializeCreator(Mode mode)
        {
            Descriptor.Renderer.material.mainTextureOffset = Descriptor.Offset;
        }
    }
}
