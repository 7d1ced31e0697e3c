/*
 * ScriptableObject that carries an ExerciseStatistics object as data for a HUD screen.
 */
using TellaDor.Services;
using UnityEngine;

namespace TellaDor.HUD
{
    public class HUDExcerciseStatisticsScreenData : ScriptableObject
    {
        public ExerciseStatistics Stats;
    }
}
