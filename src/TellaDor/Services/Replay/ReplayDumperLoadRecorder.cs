/*
 * Records which sand mound of the load handler is showing, as an integer index. Each tick,
 * HasToRecord scans the mounds. It updates the index when a different mound becomes active, or
 * sets it to -2 once when none is active. DoRecord then writes the current index.
 */
using TellaDor.Services.Replay.DataTypes;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayDumperLoadRecorder : ReplayBaseRecorder
    {
        /// <summary>
        /// previousSandPlaneIndex tracks the last recorded index; both fields stay 0 if no mound is
        /// active at Init.
        /// </summary>
        private int sandPlaneIndex;
        private int previousSandPlaneIndex;
        private ReplayIntData data;
        private LoadHandler loadHandler;

        public override RecorderID ID => RecorderID.DUMPER_BUCKET_LOAD;

        protected override void Init()
        {
            loadHandler = GetComponent<LoadHandler>();
           
            for (int i = 0; i < loadHandler.sandMounds.Length; i++)
            {
                if (loadHandler.sandMounds[i].activeInHierarchy)
                {
                    sandPlaneIndex = i;
                    previousSandPlaneIndex = i;
                    break;
                }
            }
            
            data = new ReplayIntData(sandPlaneIndex);
        }

        protected override void WriteDefaultData()
        {
            //This does not have any default data
        }

        protected override void Dispose()
        {
            base.Dispose();
        }

        protected override void DoRecord()
        {
            data = new ReplayIntData(sandPlaneIndex);
            data.Write(Writer);
        }

        protected override bool HasToRecord()
        {
            return SandPlanesChanged() || FirstFrame;
        }

        private bool SandPlanesChanged()
        {
            // The first active mound whose index differs from the last recorded one becomes the
            // new index.
            for(int i = 0; i < loadHandler.sandMounds.Length; i++)
            {
                if(loadHandler.sandMounds[i].activeInHierarchy)
                {
                    if(i != previousSandPlaneIndex)
                    {
                        sandPlaneIndex = i;
                        previousSandPlaneIndex = i;
                        return true;
                    }
                }
            }

            // activeSelf ignores parents, so a mound switched on but hidden by an inactive parent
            // still counts as showing, and nothing is recorded.
            foreach(var sandMound in loadHandler.sandMounds)
            {
                if(sandMound.activeSelf)
                {
                    return false;
                }
            }

            // -2 marks "no mound": it is recorded once, and later ticks with every mound off
            // return false.
            if(sandPlaneIndex == -2)
            {
                return false;
            }
            else
            {
                sandPlaneIndex = -2;
                previousSandPlaneIndex = -2;
                return true;
            }
        }

        public override bool ShouldAddRecorder()
        {
            // Objects that also carry a ShovelDescriptor are excluded.
            return GetComponent<LoadHandler>() && !GetComponent<ShovelDescriptor>();
        }

        public override void DefaultConfiguration()
        {
            // Sets Rate 15 and a 6000 KB reservation without calling base.DefaultConfiguration.
            Rate = 15;
            MemoryReservationInKiloBytes = 6000;
        }
    }
}
