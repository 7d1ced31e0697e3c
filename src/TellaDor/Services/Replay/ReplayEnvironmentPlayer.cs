/*
 * Replays environment settings saved by the environment recorder: daytime, weather, intensity,
 * wind and the state of each modifier event. LoadData reads Int32 frame and preset pairs until -1.
 * Play pushes a frame's preset to the environment service only when it differs from the preset
 * last applied.
 */
using System.Collections.Generic;
using System.IO;
using TellaDor.Services.EnvironmentService;
using TellaDor.Services.Replay.DataTypes;
using Zenject;
using EnvironmentParams = TellaDor.Services.EnvironmentService.EnvironmentParams;

namespace TellaDor.Services.Replay
{
    public class ReplayEnvironmentPlayer : ReplayBasePlayer<ReplayEnvironmentData>
    {
        [Inject] private IEnvironmentService environmentService;
        /// <summary>
        /// Last applied preset; LoadData sets it to a new empty instance, which the first Play
        /// compares against.
        /// </summary>
        private ReplayEnvironmentData previousReplayPreset;

        public override void InitPlayer()
        {
            
        }
        
        public override void LoadDefaultData(BinaryReader reader)
        {
            
        }

        public override void LoadData(BinaryReader reader, int lastIndex)
        {
            previousReplayPreset = new ReplayEnvironmentData();
            int frame = reader.ReadInt32();
            
            while (frame != -1)
            {
                // Every preset is built from previousReplayPreset, which stays the empty instance
                // created above for the whole loop.
                ReplayEnvironmentData replayPreset = new ReplayEnvironmentData(previousReplayPreset);
                replayPreset.Read(reader);
                
                RecordData.Add(frame, replayPreset);
                frame = reader.ReadInt32();
            }

            RecordData.FinishTimeline(lastIndex);
        }

        public override void Play(int index)
        {
            ReplayEnvironmentData data = RecordData.Get(index);
            // A missing frame, or one equal to the last applied preset, changes nothing, so
            // unchanged frames are not sent to the service again.
            if (ObjectUtil.IsNull(data) || IsFrameEquals(data))
            {
                return;
            }

            environmentService.SetModifier(data.Daytime);
            environmentService.SetModifier(data.Weather);
            environmentService.SetIntensity(data.Intensity);
            environmentService.SetWindIntensity(data.IntensityWind);
            environmentService.SetWindDirection(data.DirectionWind);

            // Modifier events are applied after daytime, weather and wind, each set to its
            // recorded on or off state.
            foreach (KeyValuePair<EnvironmentParams.TModifier, bool> modifierState in data.CurrentModifierEventsState)
            {
                environmentService.SetModifier(modifierState.Key, modifierState.Value);
            }

            previousReplayPreset = data;
        }

        private bool IsFrameEquals(ReplayEnvironmentData preset)
        {
            return ObjectUtil.IsNotNull(previousReplayPreset) && previousReplayPreset.Equals(preset);
        }
    }
}
