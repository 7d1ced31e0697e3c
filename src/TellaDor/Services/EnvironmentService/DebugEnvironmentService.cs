/*
 * Subclass of SceneEnvironmentService that adds nothing and behaves identically.
 */
namespace TellaDor.Services.EnvironmentService
{
    public class DebugEnvironmentService : SceneEnvironmentService
    {
    }
}
