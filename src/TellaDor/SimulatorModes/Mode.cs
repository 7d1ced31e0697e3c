namespace TellaDor.SimulatorModes
{
    /// <summary>The seat the program runs in: the trainee's (Simulator), the instructor's (PI) or a replay.</summary>
    public enum Mode
    {
        Simulator,
        Instructor,
        Replay,
        TrainingManager
    }
}
