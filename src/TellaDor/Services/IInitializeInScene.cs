namespace TellaDor.Services
{
    /// <summary>A part that the orchestrator starts once the exercise's scene is loaded.</summary>
    public interface IInitializeInScene
    {
        void InitializeInScene();
    }
}
