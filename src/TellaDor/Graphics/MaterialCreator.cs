/*
 * Creator that, when initialized, tints its descriptor's renderer with the selected block color.
 */
using TellaDor.SimulatorModes;

namespace TellaDor.Graphics
{
    public class MaterialCreator : IDescriptorCreator<MaterialDescriptor>
    {
        public MaterialDescriptor Descriptor { get; set; }

        public void InitializeCreator(Mode mode)
        {
            // BlockColorElement must index into BlockColors; with the default index 0 and an empty
            // array, this throws.
            Descriptor.Renderer.material.color = Descriptor.BlockColors[Descriptor.BlockColorElement];
        }
    }
}
