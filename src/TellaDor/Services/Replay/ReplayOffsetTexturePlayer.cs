/*
 * Only prepares the offset texture for replay. InitPlayer builds a creator for the first
 * OffsetTextureDescriptor among the children and initializes it in Replay mode, while Play and
 * LoadDefaultData do nothing, so no frames are ever applied.
 */
using System.IO;
using TellaDor.Graphics;
using TellaDor.Services.Replay.DataTypes;
using TellaDor.SimulatorModes;

namespace TellaDor.Services.Replay
{
    public class ReplayOffsetTexturePlayer : ReplayBasePlayer<ReplayMultipleFloatData>
    {
        public override void InitPlayer()
        {
            DescriptorCreators<OffsetTextureDescriptor, OffsetTextureCreator>
                .Create(GetComponentInChildren<OffsetTextureDescriptor>().gameObject)
                .InitializeCreator(Mode.Replay);
        }

        public override void Play(int index)
        {
            //do nothing
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
            // no default data to load
        }
    }
}
