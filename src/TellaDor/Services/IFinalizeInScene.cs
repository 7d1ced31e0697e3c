namespace TellaDor.Services
{
    /// <summary>A part that the orchestrator ends when the exercise ends.</summary>
    public interface IFinalizeInScene
    {
        void FinalizeInScene();
    }
}
