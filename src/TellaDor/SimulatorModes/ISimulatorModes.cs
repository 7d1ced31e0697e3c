namespace TellaDor.SimulatorModes
{
    public interface ISimulatorModes
    {
        bool IsInstructorMode();
        bool IsSimulationMode();
        bool IsReplayMode();
    }
}
