namespace TellaDor.Services
{
    /// <summary>The configuration of the exercise to run, as the training manager hands it to the scene.</summary>
    public interface IExerciseConfiguration
    {
    }
}
