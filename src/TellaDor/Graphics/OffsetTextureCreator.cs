/*
 * Creator that, when initialized, sets the main texture offset of its descriptor's renderer.
 */
using TellaDor.SimulatorModes;

namespace TellaDor.Graphics
{
    public class OffsetTextureCreator : IDescriptorCreator<OffsetTextureDescriptor>
    {
        public OffsetTextureDescriptor Descriptor { get; set; }

        public void InitializeCreator(Mode mode)
        {
            // Descriptor and its Renderer must both be set before this runs.
            Descriptor.Renderer.material.mainTextureOffset = Descriptor.Offset;
        }
    }
}
