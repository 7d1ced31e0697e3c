namespace TellaDor.Services.EnvironmentService
{
    /// <summary>An environment set by hand while debugging: the replay does not record it.</summary>
    public class DebugEnvironmentService : SceneEnvironmentService
    {
    }
}
