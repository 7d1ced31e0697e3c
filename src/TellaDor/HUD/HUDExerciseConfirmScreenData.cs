using System.Collections.Generic;
using TellaDor.Services;
using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>What the exercise confirmation screen shows: the exercise and its parameters.</summary>
    public class HUDExerciseConfirmScreenData : ScriptableObject
    {
        public IExerciseConfiguration ExerciseConfiguration;
        public Dictionary<string, string> Params;
    }
}
