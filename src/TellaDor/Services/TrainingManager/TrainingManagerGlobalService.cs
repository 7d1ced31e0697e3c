using System.Collections.Generic;
using TrainingSystem.MonoBehaviours;

namespace TellaDor.Services.TrainingManager
{
    /// <summary>The training session across exercises: the exercises the training manager has handed to the simulator; the
    /// scene's services are handed it as the training manager's part in the scene.</summary>
    public class TrainingManagerGlobalService : ITrainingManagerGlobalService, ITrainingManagerSceneService
    {
        public List<IExerciseConfiguration> Exercises { get; } = new List<IExerciseConfiguration>();

        public void Clear()
        {
            Exercises.Clear();
        }
    }
}
