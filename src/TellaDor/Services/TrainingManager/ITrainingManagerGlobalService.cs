/*
 * Defines a single Clear call for the global training manager service.
 */
namespace TellaDor.Services.TrainingManager
{
    public interface ITrainingManagerGlobalService
    {
        void Clear();
    }
}
