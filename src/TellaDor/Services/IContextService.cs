/*
 * Read side of the exercise context. Student, configuration and original parameters are get-only
 * here, and variables can be read or cleared but not set through this interface.
 */
using System.Collections.Generic;
using TellaDor.Services.Infraction;

namespace TellaDor.Services
{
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
