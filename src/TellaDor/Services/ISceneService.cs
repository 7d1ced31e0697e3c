/*
 * Scene lifecycle contract: initialize with an exercise configuration, react to the exercise
 * ending, then finalize.
 */
namespace TellaDor.Services
{
    public interface ISceneService
    {
        void InitializeInScene(IExerciseConfiguration exerciseConfiguration);
        void OnExerciseEndInScene();
        void FinalizeInScene();
    }
}
