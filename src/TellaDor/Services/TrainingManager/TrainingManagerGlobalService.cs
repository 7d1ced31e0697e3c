using System.Collections.Generic;

namespace TellaDor.Services.TrainingManager
{
    /// <summary>The training session across exercises: the exercises the training manager has handed to the simulator.</summary>
    public class TrainingManagerGlobalService : ITrainingManagerGlobalService
    {
        public List<IExerciseConfiguration> Exercises { get; } = new List<IExerciseConfiguration>();

        public void Clear()
        {
            Exercises.Clear();
        }
    }
}
