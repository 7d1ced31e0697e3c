/*
 * Marker interface for an exercise configuration; it declares no members.
 */
namespace TellaDor.Services
{
    public interface IExerciseConfiguration
    {
    }
}
