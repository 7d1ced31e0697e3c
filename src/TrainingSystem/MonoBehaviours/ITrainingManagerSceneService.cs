namespace TrainingSystem.MonoBehaviours
{
    /// <summary>The training manager's part in the scene, which the scene's services are handed.</summary>
    public interface ITrainingManagerSceneService
    {
    }
}
