/*
 * The service is its own configuration: EnvironmentConfig returns this, so the object handed to
 * listeners is live, and later setters change what any held reference reports. Each setter stores
 * one value and raises OnEnvConfiguration synchronously, even when the value has not changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TellaDor.Services.EnvironmentService.EnvironmentParams;

namespace TellaDor.Services.EnvironmentService
{
    /// <summary>Keeps the scene's environment (it starts at the defaults, every modifier off) and tells each change.</summary>
    public class SceneEnvironmentService : IEnvironmentService, IEnvironmentConfiguration
    {
        /// <summary>
        /// Built from Enum.GetValues, so every TModifier member gets an entry set to false; Dust
        /// and Lightning give two entries, and any member added to the enum gets one as well.
        /// </summary>
        private readonly Dictionary<TModifier, bool> _modifiers =
            Enum.GetValues(typeof(TModifier)).Cast<TModifier>().ToDictionary(modifier => modifier, modifier => false);

        public IEnvironmentConfiguration EnvironmentConfig
        {
            get { return this; }
        }

        public TDaytime CurrentDaytime { get; private set; }
        public TWeather CurrentWeather { get; private set; }
        public TIntensity CurrentIntensity { get; private set; }
        public TIntensity CurrentIntensityWind { get; private set; }
        public TDirection CurrentDirectionWind { get; private set; }

        public IEnumerable<KeyValuePair<TModifier, bool>> CurrentModifierEventsState
        {
            // Returns the live dictionary rather than a snapshot, so values read later reflect
            // later SetModifier calls.
            get { return _modifiers; }
        }

        /// <summary>
        /// Subscribers run on the caller's thread inside each setter; with no subscribers, ?. skips
        /// the call.
        /// </summary>
        public event Action<IEnvironmentConfiguration> OnEnvConfiguration;

        public void SetModifier(TDaytime daytime)
        {
            CurrentDaytime = daytime;
            // A listener that calls a setter re-enters this method and raises the event again
            // before the first call returns.
            OnEnvConfiguration?.Invoke(this);
        }

        public void SetModifier(TWeather weather)
        {
            CurrentWeather = weather;
            OnEnvConfiguration?.Invoke(this);
        }

        public void SetModifier(TModifier modifier, bool enabled)
        {
            // The indexer accepts any TModifier value, so a value outside the enum, such as
            // (TModifier)5, is added as a new entry.
            _modifiers[modifier] = enabled;
            OnEnvConfiguration?.Invoke(this);
        }

        public void SetIntensity(TIntensity intensity)
        {
            CurrentIntensity = intensity;
            OnEnvConfiguration?.Invoke(this);
        }

        public void SetWindIntensity(TIntensity intensity)
        {
            CurrentIntensityWind = intensity;
            OnEnvConfiguration?.Invoke(this);
        }

        public void SetWindDirection(TDirection direction)
        {
            CurrentDirectionWind = direction;
            OnEnvConfiguration?.Invoke(this);
        }
    }
}
