using TellaDor.SimulatorModes;

namespace TellaDor.Graphics
{
    /// <summary>Gives a descriptor's renderer the block colour the descriptor chooses.</summary>
    public class MaterialCreator : IDescriptorCreator<MaterialDescriptor>
    {
        public MaterialDescriptor Descriptor { get; set; }

        public void InitializeCreator(Mode mode)
        {
            Descriptor.Renderer.material.color = Descriptor.BlockColors[Descriptor.BlockColorElement];
        }
    }
}
