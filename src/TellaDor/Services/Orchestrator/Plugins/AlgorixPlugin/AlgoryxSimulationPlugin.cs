/*
 * Declares a plugin class that has no members and so no behaviour.
 */
namespace TellaDor.Services.Orchestrator.Plugins.AlgorixPlugin
{
    public class AlgoryxSimulationPlugin
    {
    }
}
