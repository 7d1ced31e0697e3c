/*
 * An interface with no members, so any class can implement it without adding anything.
 */
namespace TrainingSystem.MonoBehaviours
{
    public interface ITrainingManagerSceneService
    {
    }
}
