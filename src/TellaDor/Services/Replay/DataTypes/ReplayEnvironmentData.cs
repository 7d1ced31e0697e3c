/*
 * Captures the environment conditions (daytime, weather, intensity, wind intensity and wind
 * direction) plus a map of modifier flags, taken either from the live configuration or from
 * another snapshot. Write emits the five enums as 16-bit values, then a 16-bit entry count, then
 * one key/flag pair per entry. Read must follow that order exactly. Equals checks the enums and
 * then compares the maps key by key, so the order of dictionary entries does not matter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TellaDor.Services.EnvironmentService;
using TellaDor.Services.EnvironmentService.EnvironmentParams;
using Preconditions;

namespace TellaDor.Services.Replay.DataTypes
{
    public class ReplayEnvironmentData : ReplayBaseData
    {
        public TDaytime Daytime
        {
            get;
            private set;
        }
        public TWeather Weather
        {
            get;
            private set;
        }
        public TIntensity Intensity
        {
            get;
            private set;
        }
        public TIntensity IntensityWind
        {
            get;
            private set;
        }
        public TDirection DirectionWind
        {
            get;
            private set;
        }
        
        /// <summary>
        /// The map is created inline and is get-only, so only constructors replace it. Both copying
        /// constructors swap in a fresh dictionary before filling it.
        /// </summary>
        public Dictionary<TModifier, bool> CurrentModifierEventsState { get; } = new Dictionary<TModifier, bool>();

        public ReplayEnvironmentData()
        {
        }

        /// <summary>
        /// Entries are copied one by one, so later changes to the source's map do not reach this
        /// snapshot. The enum fields are values and copy directly.
        /// </summary>
        public ReplayEnvironmentData(ReplayEnvironmentData replayEnvironmentData)
        {
            Daytime = replayEnvironmentData.Daytime;
            Weather = replayEnvironmentData.Weather;
            Intensity = replayEnvironmentData.Intensity;
            IntensityWind = replayEnvironmentData.IntensityWind;
            DirectionWind = replayEnvironmentData.DirectionWind;

            CurrentModifierEventsState =
                new Dictionary<TModifier,bool>();
            foreach (var currentModifierEvent in replayEnvironmentData.CurrentModifierEventsState)
            {
                CurrentModifierEventsState.Add(currentModifierEvent.Key, currentModifierEvent.Value);
            }
        }

        /// <summary>
        /// Takes a copy of the configuration's current state at construction time, so the snapshot
        /// stays fixed while the configuration keeps changing.
        /// </summary>
        public ReplayEnvironmentData(IEnvironmentConfiguration envConfig)
        {
            Daytime = envConfig.CurrentDaytime;
            Weather = envConfig.CurrentWeather;
            Intensity = envConfig.CurrentIntensity;
            IntensityWind = envConfig.CurrentIntensityWind;
            DirectionWind = envConfig.CurrentDirectionWind;

            CurrentModifierEventsState =
                new Dictionary<TModifier, bool>();
            foreach (var currentModifierEvent in envConfig.CurrentModifierEventsState)
            {
                CurrentModifierEventsState.Add(currentModifierEvent.Key, currentModifierEvent.Value);
            }
        }

        public override void Read(BinaryReader reader)
        {
            Daytime = (TDaytime) reader.ReadInt16();
            Weather = (TWeather) reader.ReadInt16();
            Intensity = (TIntensity) reader.ReadInt16();
            IntensityWind = (TIntensity) reader.ReadInt16();
            DirectionWind = (TDirection) reader.ReadInt16();

            // Clearing first lets one instance be reused across reads without keeping modifiers
            // from an earlier frame.
            CurrentModifierEventsState.Clear();
            // The count is a 16-bit value matching the short that Write emits. A count of 3, for
            // example, is followed by three pairs, each a 2-byte key and a 1-byte flag.
            var dictioanryCount = reader.ReadInt16();

            for (int i = 0; i < dictioanryCount; i++)
            {
                // Dictionary.Add throws on a repeated key, so the stream must not contain the same
                // modifier twice.
                CurrentModifierEventsState.Add((TModifier) reader.ReadInt16(),
                    reader.ReadBoolean());
            }
        }

        public override void Write(BinaryWriter writer)
        {
            writer.Write((short) Daytime);
            writer.Write((short) Weather);
            writer.Write((short) Intensity);
            writer.Write((short) IntensityWind);
            writer.Write((short) DirectionWind);
            // The count is narrowed to short to match the ReadInt16 in Read.
            writer.Write((short) CurrentModifierEventsState.Count);
            foreach (var currentModifierEvent in CurrentModifierEventsState)
            {
                writer.Write((short) currentModifierEvent.Key);
                writer.Write((currentModifierEvent.Value));
            }
        }

        public override bool Equals(object obj)
        {
            var data = obj as ReplayEnvironmentData;

            if (data.Daytime != Daytime)
            {
                return false;
            }
            
            if (data.Weather != Weather)
            {
                return false;
            }
            
            if (data.Intensity != Intensity)
            {                
                return false;
            }
            
            if (data.IntensityWind != IntensityWind)
            {                
                return false;
            }
            
            if (data.DirectionWind != DirectionWind)
            {
                return false;
            }

            // With equal counts, finding every key of this map in the other map proves that both
            // maps hold the same key set.
            if (data.CurrentModifierEventsState.Count != CurrentModifierEventsState.Count)
            {
                return false;
            }

            foreach (var item in CurrentModifierEventsState)
            {
                bool state;
                // Either a missing key or a different flag ends the comparison.
                if (!data.CurrentModifierEventsState.TryGetValue(item.Key, out state) || state != item.Value)
                {
                    return false;
                }
            }
            
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override void Clear()
        {
            // Only the modifier map is reset; the enum fields keep their current values.
            if (ObjectUtil.IsNull(CurrentModifierEventsState))
            {
                return;
            }
            
            CurrentModifierEventsState.Clear();
        }
    }
}
