/*
 * Replays the dumper load by activating the one sand mound whose index was recorded and
 * deactivating all the others.
 */
using System.IO;
using TellaDor.Services.Replay.DataTypes;

namespace TellaDor.Services.Replay
{
    public class ReplayDumperLoadPlayer : ReplayBasePlayer<ReplayIntData>
    {
        private LoadHandler loadHandler;
        public override void InitPlayer()
        {
            loadHandler = GetComponent<LoadHandler>();
        }

        public override void LoadDefaultData(BinaryReader reader)
        {
            //This does not have any default data
        }

        public override void Play(int index)
        {
            ReplayIntData data = RecordData.Get(index);
            
            for (int i = 0; i < loadHandler.sandMounds.Length; i++)
            {
                // An index that matches no mound, such as the -2 the recorder writes when none is
                // active, leaves every mound deactivated.
                if (i == data.Value)
                {
                    loadHandler.sandMounds[i].SetActive(true);
                }
                else
                {
                    loadHandler.sandMounds[i].SetActive(false);
                }

            }
            
        }
    }
}
