/*
 * Holds named float statistics in one dictionary that callers fill directly; Clear empties it but
 * keeps the same instance.
 */
using System.Collections.Generic;

namespace TellaDor.Services
{
    public class ExerciseStatistics
    {
        public Dictionary<string, float> Values { get; } = new Dictionary<string, float>();

        public void Clear()
        {
            Values.Clear();
        }
    }
}
