/*
 * Contract for changing the environment one setting at a time and reading it back. Each setter in
 * SceneEnvironmentService raises OnEnvConfiguration with the whole configuration, so listeners
 * receive the full state rather than only the changed value.
 */
using System;
using TellaDor.Services.EnvironmentService.EnvironmentParams;

namespace TellaDor.Services.EnvironmentService
{
    public interface IEnvironmentService
    {
        IEnvironmentConfiguration EnvironmentConfig { get; }
        event Action<IEnvironmentConfiguration> OnEnvConfiguration;
        void SetModifier(TDaytime daytime);
        void SetModifier(TWeather weather);
        void SetModifier(TModifier modifier, bool enabled);
        void SetIntensity(TIntensity intensity);
        void SetWindIntensity(TIntensity intensity);
        void SetWindDirection(TDirection direction);
    }
}
