/*
 * Defines the current Mode and one yes-or-no check for each mode.
 */
namespace TellaDor.SimulatorModes
{
    public interface ISimulatorModes
    {
        Mode Mode { get; }
        bool IsTrainingManagerMode();
        bool IsInstructorMode();
        bool IsSimulationMode();
        bool IsReplayMode();
    }
}
