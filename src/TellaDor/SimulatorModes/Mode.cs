/*
 * Names the four modes; Simulator is 0 and so is the default value.
 */
namespace TellaDor.SimulatorModes
{
    public enum Mode
    {
        Simulator,
        Instructor,
        Replay,
        TrainingManager
    }
}
