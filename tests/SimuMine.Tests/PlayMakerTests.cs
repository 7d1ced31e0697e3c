/*
 * Runs PlayMaker state machines built in code against the scene's services and checks where each
 * one ends. State, Machine and Chain put an FSM on a new scene object with transitions keyed by
 * event name; Chain links its states in order on FINISHED. The tests build the FSM, start the
 * scene context and fill in any service data. They then step the host and read the active state
 * along with the services, FSM variables, log or files the actions touch. Several machines reach
 * "Done" within one step, so a chain of actions that finish at once runs in a single step.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using HutongGames.PlayMaker;
using TellaDor.HUD;
using TellaDor.PlayMaker.Actions;
using TellaDor.Services;
using TellaDor.Services.Infraction;
using TellaDor.Services.TrainingManager;
using UnityEngine;
using Xunit;
using Zenject;

public class PlayMakerTests : TestScene
{
    /// <summary>
    /// Simulator mode with AGX physics off; tests needing another mode or a system-check URL write
    /// or extend their own settings.
    /// </summary>
    private const string Settings = "SimMode=Simulator\nAlgorix_Enabled=false\n";

    /// <summary>
    /// An empty configuration: tests only add it to a list or check it is passed on as the same
    /// object.
    /// </summary>
    private class Exercise : IExerciseConfiguration { }

    /// <summary>
    /// Subscribed to the orchestrator to count how often the scene is finalized.
    /// </summary>
    private class EndRecorder : IFinalizeInScene
    {
        public int Ended;
        public void FinalizeInScene() { Ended++; }
    }

    private static FsmState State(string name, FsmStateAction action, params (string, string)[] transitions)
    {
        // A null action leaves the state with no actions, as end states need. Each transition pair
        // is (event name, target state).
        var state = new FsmState { Name = name, Actions = action == null ? new FsmStateAction[0] : new[] { action } };
        state.Transitions = new FsmTransition[transitions.Length];
        for (int i = 0; i < transitions.Length; i++)
        {
            // Each transition gets its own event object; events match by name, as firing a fresh
            // CLEAR event further down shows.
            state.Transitions[i] = new FsmTransition { FsmEvent = new FsmEvent(transitions[i].Item1), ToState = transitions[i].Item2 };
        }
        return state;
    }

    /// <summary>An FSM in the scene whose states run in order, each to the next on FINISHED, the last to "Done".</summary>
    private static Fsm Chain(params FsmStateAction[] actions)
    {
        var states = new List<FsmState>();
        for (int i = 0; i < actions.Length; i++)
        {
            // For three actions this builds S0 → S1 → S2 → Done, each move taken on FINISHED.
            states.Add(State("S" + i, actions[i], ("FINISHED", i + 1 < actions.Length ? "S" + (i + 1) : "Done")));
        }
        states.Add(State("Done", null));
        return Machine(states.ToArray());
    }

    private static Fsm Machine(params FsmState[] states)
    {
        // Each machine lives on its own new scene object, and the first state passed in is the
        // start state.
        var fsm = new GameObject("FSM").AddComponent<PlayMakerFSM>().Fsm;
        fsm.States = states;
        fsm.StartState = states[0].Name;
        return fsm;
    }

    [Fact]
    public void ClearActionsEmptyTheContextDataAndVariables()
    {
        // Statistics with one value, so clearing can be seen to empty the values as well as drop
        // the object.
        var statistics = new ExerciseStatistics();
        statistics.Values["Time"] = 12;
        var fsm = Machine(State("Variable", new ContextVariableClean { contextVariable = "Lap" }, ("FINISHED", "Params")),
            State("Params", new ContextExerciseParamClear(), ("FINISHED", "Exercise")),
            State("Exercise", new ContextExerciseClear(), ("FINISHED", "ParamsAgain")),
            State("ParamsAgain", new ContextExerciseParamClear(), ("FINISHED", "Wait")), // with no statistics left
            State("Wait", null, ("CLEAR", "All")),
            State("All", new ContextClear(), ("FINISHED", "Done")),
            State("Done", null));
        var context = StartContext(Settings).Container;
        var data = (ContextService)context.Resolve<IContextService>();
        var training = (TrainingManagerGlobalService)context.Resolve<ITrainingManagerGlobalService>();
        training.Exercises.Add(new Exercise());
        data.CurrentStudent = new Student { ID = "7" };
        data.CurrentExerciseStatistics = statistics;
        data.ExerciseInfractions = new List<InfractionData> { new InfractionData { ID = "1", Points = "5" } };
        data.ExercisePoints = new InfractionPointsData(10, 20);
        // Five of these names are expected to go with the first clears; Other stays until the full
        // ContextClear.
        foreach (var name in new[] { "Lap", "SessionID", "ExerciseID", "ExerciseType", "TMVersion", "Other" }) data.SetVariable(name, "x");

        // One step runs every state up to Wait, the second parameter clear finding no statistics
        // left.
        Host.Step();
        Assert.Equal("Wait", fsm.ActiveStateName);
        Assert.Empty(statistics.Values);
        Assert.Null(data.CurrentExerciseStatistics);
        Assert.Null(data.ExerciseInfractions);
        Assert.Null(data.ExercisePoints);
        Assert.Empty(training.Exercises);
        // All five named variables are gone, though an action named only Lap; the student is kept.
        foreach (var name in new[] { "Lap", "SessionID", "ExerciseID", "ExerciseType", "TMVersion" }) Assert.Null(data.GetVariableValue<string>(name));
        Assert.Equal("x", data.GetVariableValue<string>("Other"));
        Assert.NotNull(data.CurrentStudent);

        // The CLEAR event leads to ContextClear, which also removes the student and the remaining
        // variable.
        fsm.Event(new FsmEvent("CLEAR"));
        Host.Step();
        Assert.Equal("Done", fsm.ActiveStateName);
        Assert.Null(data.CurrentStudent);
        Assert.Null(data.GetVariableValue<string>("Other"));
    }

    [Fact]
    public void ContextGoesToScreenData()
    {
        var paramsScreen = new FsmObject { Name = "Params" };
        var statsScreen = new FsmObject { Name = "Stats" };
        // Two chained actions each store their screen data in their own FSM object.
        var fsm = Chain(new ContextExercisesParamsToScreenData { ScreenDataContainer = paramsScreen },
            new ContextExercisesStatisticsToScreenData { ScreenDataContainer = statsScreen });
        var data = (ContextService)StartContext(Settings).Container.Resolve<IContextService>();
        data.CurrentExerciseConfiguration = new Exercise();
        data.OriginalExerciseParameteres = new Dictionary<string, string> { { "Load", "20" } };
        data.CurrentExerciseStatistics = new ExerciseStatistics();

        Host.Step();
        Assert.Equal("Done", fsm.ActiveStateName);
        // The screen data holds the same configuration and statistics objects, not copies, and the
        // original parameters by key.
        var confirm = Assert.IsType<HUDExerciseConfirmScreenData>(paramsScreen.Value);
        Assert.Same(data.CurrentExerciseConfiguration, confirm.ExerciseConfiguration);
        Assert.Equal("20", confirm.Params["Load"]);
        Assert.Same(data.CurrentExerciseStatistics, Assert.IsType<HUDExcerciseStatisticsScreenData>(statsScreen.Value).Stats);
    }

    [Theory]
    [InlineData("0", "New")]
    [InlineData("12", "Registered")]
    [InlineData("-1", "Guest")]
    public void StudentIdSendsItsEvent(string id, string expected)
    {
        // The student ID picks the event: 0 leads to New, 12 to Registered and -1 to Guest.
        var fsm = Machine(State("Check", new CheckStudentIdAction
            {
                NewStudentEvent = new FsmEvent("NEW"), RegisteredStudentEvent = new FsmEvent("REGISTERED"), GuestStudentEvent = new FsmEvent("GUEST")
            }, ("NEW", "New"), ("REGISTERED", "Registered"), ("GUEST", "Guest")),
            State("New", null), State("Registered", null), State("Guest", null));
        ((ContextService)StartContext(Settings).Container.Resolve<IContextService>()).CurrentStudent = new Student { ID = id };

        Host.Step();
        Assert.Equal(expected, fsm.ActiveStateName);
    }

    [Fact]
    public void SettingsValueGoesIntoTheFsmString()
    {
        var value = new FsmString { Name = "Mode" };
        // The action reads the value of the given configuration key and stores it in the FSM
        // string.
        var fsm = Chain(new GetConfigurationValueAction { configurationKey = "SimMode", storeConfigurationValueIn = value });
        StartContext("SimMode=Instructor\nAlgorix_Enabled=false\n");

        Host.Step();
        Assert.Equal("Instructor", value.Value);
        Assert.Equal("Done", fsm.ActiveStateName);
    }

    [Theory]
    [InlineData("Instructor", "PI", "Live")]
    [InlineData("Simulator", "NotPI", "Live")]
    [InlineData("Replay", "Finished", "Replay")]
    public void SeatActionsBranchBySimMode(string mode, string expectedPI, string expectedReplay)
    {
        // The PI check ends in PI for instructor mode and NotPI for simulator mode; in replay it
        // ends in Finished. The replay check ends in Replay only in replay mode.
        var pi = Machine(State("Check", new IsPIAction { IsPIEvent = new FsmEvent("PI"), IsNotPiEvent = new FsmEvent("NOTPI") },
                ("PI", "PI"), ("NOTPI", "NotPI"), ("FINISHED", "Finished")),
            State("PI", null), State("NotPI", null), State("Finished", null));
        var replay = Machine(State("Check", new IsReplayAction { IsReplayEvent = new FsmEvent("REPLAY"), IsNotReplayEvent = new FsmEvent("LIVE") },
                ("REPLAY", "Replay"), ("LIVE", "Live")),
            State("Replay", null), State("Live", null));
        StartContext("SimMode=" + mode + "\nAlgorix_Enabled=false\n");

        Host.Step();
        Assert.Equal(expectedPI, pi.ActiveStateName);
        Assert.Equal(expectedReplay, replay.ActiveStateName);
    }

    [Fact]
    public void SystemCheckIsRefusedAndShowsThePopUp()
    {
        // Binding to port 0 lets the OS pick a free port; stopping the listener frees it for the
        // check server.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string url = "http://127.0.0.1:" + port + "/systemcheck/";
        var popUp = new FsmObject { Name = "PopUp" };
        // The action gets its own FsmObject named PopUp, yet the test reads the FSM's variable of
        // that name, so the pop-up data is expected to land there.
        var fsm = Machine(State("Check", new SystemCheckAction { eventError = new FsmEvent("ERROR"), storeInteropResultsIn = new FsmObject { Name = "PopUp" } },
                ("ERROR", "Error"), ("FINISHED", "Passed")),
            State("Error", null), State("Passed", null));
        fsm.Variables.ObjectVariables = new[] { popUp };

        // The check server on that URL runs only while the context starts and the host steps; its
        // answer sends the FSM to Error.
        using (new SystemCheck.SystemCheckServer(url))
        {
            StartContext(Settings + "SystemCheck_URL=" + url + "\n");
            Host.Step();
        }
        Assert.Equal("Error", fsm.ActiveStateName);
        var data = Assert.IsType<PopUpData>(popUp.Value);
        Assert.Equal("ERROR: Installation not validated by the system check.2", data.title);

        Host.Clear(); // no service at all is a refusal too
        // A fresh machine after clearing the host, this time given the FSM's PopUp variable
        // directly.
        fsm = Machine(State("Check", new SystemCheckAction { eventError = new FsmEvent("ERROR"), storeInteropResultsIn = popUp }, ("ERROR", "Error"), ("FINISHED", "Passed")),
            State("Error", null), State("Passed", null));
        fsm.Variables.ObjectVariables = new[] { popUp };
        // Nothing listens on the URL now, and the check still ends in Error.
        StartContext(Settings + "SystemCheck_URL=" + url + "\n");
        Host.Step();
        Assert.Equal("Error", fsm.ActiveStateName);
    }

    [Fact]
    public void ExerciseEndsThroughTheOrchestratorOnceItIsReady()
    {
        var fsm = Chain(new OnExerciseEnd());
        var recorder = new EndRecorder();
        Host.Step(); // the FSM enters its state before the scene's context has started: no orchestrator yet
        Assert.Equal("S0", fsm.ActiveStateName);
        var context = StartContext(Settings).Container;
        context.Resolve<IOrchestrator>().SubscribeFinalizeInScene(recorder);

        // Once the context exists, the action ends the exercise through the orchestrator: the
        // recorder is finalized exactly once and the chain finishes.
        Host.Step();
        Assert.True(context.Resolve<IOrchestrator>().OrchestratorReady);
        Assert.Equal(1, recorder.Ended);
        Assert.Equal("Done", fsm.ActiveStateName);
    }

    [Fact]
    public void RestartLaunchesThePlayerAgainAndQuits()
    {
        // A unique temporary folder holds a Sim_Data folder and, beside it, Sim.x86_64, a shell
        // script that creates the marker file when run.
        string folder = Path.Combine(Path.GetTempPath(), "simumine-tests", System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "Sim_Data"));
        string marker = Path.Combine(folder, "restarted");
        string player = Path.Combine(folder, "Sim.x86_64");
        File.WriteAllText(player, "#!/bin/sh\ntouch '" + marker + "'\n");
        // The script must be executable for the launch to run it.
        File.SetUnixFileMode(player, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        // With the data path on Sim_Data, the player sits next to it, where the restart action is
        // expected to find it.
        Application.dataPath = Path.Combine(folder, "Sim_Data");
        var fsm = Chain(new RestartSimAction());
        StartContext(Settings);

        Host.Step();
        Assert.Equal("Done", fsm.ActiveStateName);
        Assert.True(Application.QuitRequested);
        // The launched player runs on its own, so the test polls for the marker up to 50 times at
        // 100 ms, about five seconds.
        for (int i = 0; i < 50 && !File.Exists(marker); i++) System.Threading.Thread.Sleep(100);
        Assert.True(File.Exists(marker));
    }

    [Fact]
    public void UpdaterHandOverQuitsTheApplication()
    {
        // Handing over to the updater requests a quit, and the chain still finishes.
        var fsm = Chain(new LaunchUpdateAction());
        StartContext(Settings);

        Host.Step();
        Assert.True(Application.QuitRequested);
        Assert.Equal("Done", fsm.ActiveStateName);
    }

    [Fact]
    public void TestActionLogsItsCalls()
    {
        var logged = new List<string>();
        Application.LogCallback log = (text, stack, type) => logged.Add(text);
        // The handler is removed in finally, so a failing step does not leave it collecting other
        // tests' logs.
        Application.logMessageReceived += log;
        try
        {
            Chain(new TestPMAction());
            StartContext(Settings);
            Host.Step(2);
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
        // Two steps give one Awake and one OnEnter, then an OnUpdate per step.
        Assert.Equal(new[] { "Awake", "OnEnter", "OnUpdate", "OnUpdate" }, logged);
    }
}
