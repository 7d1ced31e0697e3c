namespace TellaDor.Services
{
    /// <summary>A service that the orchestrator starts with the exercise, tells when the exercise ends, and ends.</summary>
    public interface ISceneService
    {
        void InitializeInScene(IExerciseConfiguration exerciseConfiguration);
        void OnExerciseEndInScene();
        void FinalizeInScene();
    }
}
