using System.Collections.Generic;

namespace TellaDor.Services
{
    /// <summary>The results of the running exercise, by name.</summary>
    public class ExerciseStatistics
    {
        public Dictionary<string, float> Values { get; } = new Dictionary<string, float>();

        public void Clear()
        {
            Values.Clear();
        }
    }
}
