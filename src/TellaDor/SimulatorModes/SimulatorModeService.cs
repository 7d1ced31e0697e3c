/*
 * Fixes the simulator mode once from the SimMode setting and answers mode checks against it.
 */
using System;
using TellaDor.Configuration;

namespace TellaDor.SimulatorModes
{
    public class SimulatorModeService : ISimulatorModes
    {
        public Mode Mode { get; private set; }

        public SimulatorModeService(IConfiguration configuration)
        {
            string mode;
            // Parsing ignores case and accepts numbers too: "replay" and "2" both give Replay, "9"
            // gives a value no check matches, and unknown names throw. A missing key means
            // Simulator.
            Mode = configuration.TryGetValue("SimMode", out mode) ? (Mode)Enum.Parse(typeof(Mode), mode, true) : Mode.Simulator;
        }

        public bool IsInstructorMode()
        {
            return Mode == Mode.Instructor;
        }

        public bool IsSimulationMode()
        {
            return Mode == Mode.Simulator;
        }

        public bool IsReplayMode()
        {
            return Mode == Mode.Replay;
        }

        public bool IsTrainingManagerMode()
        {
            return Mode == Mode.TrainingManager;
        }
    }
}
