/*
 * Stores the exercise context as typed properties plus a bag of loosely typed variables keyed by
 * name. Clear empties both, after which every getter returns null or the default value.
 */
using System.Collections.Generic;
using TellaDor.Services.Infraction;

namespace TellaDor.Services
{
    /// <summary>Holds the exercise context; the training manager fills it.</summary>
    public class ContextService : IContextService
    {
        private readonly Dictionary<string, object> _variables = new Dictionary<string, object>();

        public Student CurrentStudent { get; set; }
        public IExerciseConfiguration CurrentExerciseConfiguration { get; set; }
        public Dictionary<string, string> OriginalExerciseParameteres { get; set; }
        public ExerciseStatistics CurrentExerciseStatistics { get; set; }
        public List<InfractionData> ExerciseInfractions { get; set; }
        public InfractionPointsData ExercisePoints { get; set; }

        public T GetVariableValue<T>(string name)
        {
            object value;
            // A missing name gives default(T), for example false for bool. A stored value of
            // another type throws InvalidCastException, and so does a boxed int read as long.
            return _variables.TryGetValue(name, out value) ? (T)value : default(T);
        }

        public void SetVariable(string name, object value)
        {
            // Setting an existing name overwrites its value, and a null name throws
            // ArgumentNullException.
            _variables[name] = value;
        }

        public void ClearVariable(string name)
        {
            _variables.Remove(name);
        }

        public void Clear()
        {
            _variables.Clear();
            CurrentStudent = null;
            CurrentExerciseConfiguration = null;
            OriginalExerciseParameteres = null;
            CurrentExerciseStatistics = null;
            ExerciseInfractions = null;
            ExercisePoints = null;
        }
    }
}
