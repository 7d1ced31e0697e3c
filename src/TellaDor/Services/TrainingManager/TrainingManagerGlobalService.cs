/*
 * Keeps one list of exercise configurations for both interfaces it implements; Clear empties that
 * list in place.
 */
using System.Collections.Generic;
using TrainingSystem.MonoBehaviours;

namespace TellaDor.Services.TrainingManager
{
    public class TrainingManagerGlobalService : ITrainingManagerGlobalService, ITrainingManagerSceneService
    {
        public List<IExerciseConfiguration> Exercises { get; } = new List<IExerciseConfiguration>();

        public void Clear()
        {
            Exercises.Clear();
        }
    }
}
