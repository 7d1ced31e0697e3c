/*
 * Read-only view of the environment: time of day, weather, intensity, wind intensity and
 * direction, and one on or off flag per modifier. SceneEnvironmentService returns itself as this
 * view.
 */
using System.Collections.Generic;
using TellaDor.Services.EnvironmentService.EnvironmentParams;

namespace TellaDor.Services.EnvironmentService
{
    public interface IEnvironmentConfiguration
    {
        TDaytime CurrentDaytime { get; }
        TWeather CurrentWeather { get; }
        TIntensity CurrentIntensity { get; }
        TIntensity CurrentIntensityWind { get; }
        TDirection CurrentDirectionWind { get; }
        IEnumerable<KeyValuePair<TModifier, bool>> CurrentModifierEventsState { get; }
    }
}
