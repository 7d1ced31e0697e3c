/*
 * ScriptableObject carrying an exercise configuration and its string parameters for a HUD screen;
 * Unity serializes neither an interface nor a Dictionary, so both exist only in memory.
 */
using System.Collections.Generic;
using TellaDor.Services;
using UnityEngine;

namespace TellaDor.HUD
{
    public class HUDExerciseConfirmScreenData : ScriptableObject
    {
        public IExerciseConfiguration ExerciseConfiguration;
        public Dictionary<string, string> Params;
    }
}
