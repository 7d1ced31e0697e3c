using System.Collections.Generic;
using TellaDor.Services.Infraction;

namespace TellaDor.Services
{
    /// <summary>The exercise context: the student, the exercise and its results, and variables shared by the program's parts.</summary>
    public interface IContextService
    {
        Student CurrentStudent { get; }
        IExerciseConfiguration CurrentExerciseConfiguration { get; }
        Dictionary<string, string> OriginalExerciseParameteres { get; }
        ExerciseStatistics CurrentExerciseStatistics { get; set; }
        List<InfractionData> ExerciseInfractions { get; set; }
        InfractionPointsData ExercisePoints { get; set; }

        T GetVariableValue<T>(string name);
        void ClearVariable(string name);
        void Clear();
    }
}
