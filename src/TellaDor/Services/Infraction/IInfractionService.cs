namespace TellaDor.Services.Infraction
{
    /// <summary>The exercise's infractions; the orchestrator starts and ends it with the exercise.</summary>
    public interface IInfractionService : IService, ISceneService
    {
    }
}
