using System.Collections.Generic;
using System.IO;
using System.Linq;
using TellaDor.Configuration;
using TellaDor.HUD;
using TellaDor.Services;
using TellaDor.Services.Registry;
using TellaDor.Services.Replay;
using TellaDor.Services.Replay.DataTypes;
using TellaDor.SimulatorModes;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ReplayTests : TestScene
{
    private readonly string file = Path.Combine(Path.GetTempPath(), "simumine-tests", System.Guid.NewGuid().ToString("N") + ".smr");

    private string Settings(string mode)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        return "SimMode=" + mode + "\nAlgorix_Enabled=false\nReplay_File=" + file + "\nBasicScenerySetting.unusedAssetsPosition=0,-1000,0\n";
    }

    /// <summary>A truck whose body the replay records; as a template (inactive) it is what the replay seat copies.</summary>
    private static Transform Truck(bool active)
    {
        var truck = new GameObject("Truck");
        truck.SetActive(active);
        var identity = truck.AddComponent<RegistrableIdentity>();
        identity.Guid = "truck";
        identity.RegisteredTypes.Add(RegistryType.Replay);
        var body = new GameObject("Body").transform;
        body.SetParent(truck.transform);
        truck.AddComponent<MultipleTransformsDescriptor>().transforms.Add(body);
        return body;
    }

    private ReplaySceneService Replay(out Transform body)
    {
        Truck(active: false);
        var old = Truck(active: true).parent.gameObject;
        var replay = (ReplaySceneService)StartContext(Settings("Replay")).Container.Resolve<ISceneReplayService>();
        Assert.True(old == null); // the scene's own replay objects make way for the recorded ones
        Host.Step();
        Assert.True(replay.IsServiceReady);
        body = Object.FindObjectOfType<MultipleTransformsDescriptor>().transforms[0]; // the copy: the template is inactive
        return replay;
    }

    [Fact]
    public void RecordedMovementPlaysBackTheSameWay()
    {
        Time.fixedDeltaTime = 0.03125f;
        var body = Truck(active: true);
        var context = StartContext(Settings("Simulator"));
        for (int k = 0; k <= 45; k++)
        {
            body.position = new Vector3(k, 0, 0);
            Host.Step();
        }
        context.Container.Resolve<IOrchestrator>().InvokeEndExercise();
        Assert.True(File.Exists(file));
        AssertNear(new Vector3(45, -1000, 0), body.position); // out of sight once the session ends

        Host.Clear();
        var replay = Replay(out var copy);
        Assert.Equal(45, replay.LastReplayIndex);
        Assert.Equal(0.03125f, replay.ReplayStep);
        Assert.Equal(0.03125f, Time.fixedDeltaTime);
        AssertNear(Vector3.zero, copy.position);
        replay.StartReplay(0f);
        Host.Step(20);
        AssertNear(new Vector3(15, 0, 0), copy.position); // recorded every 15 steps, held between
        Host.Step(24);
        AssertNear(new Vector3(30, 0, 0), copy.position);
        replay.RewindToIndex(1f);
        AssertNear(new Vector3(45, 0, 0), copy.position);
    }

    /// <summary>Writes a replay of one truck whose body is at x = index at indexes 0, 32 and 64 (steps of 1/32 s).</summary>
    private void WriteReplay(ReplayVersion version)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file + ".cfg", Settings("Simulator"));
        var configuration = new FileConfiguration(file + ".cfg");
        var manager = new ReplayFileManager(configuration, new SimulatorModeService(configuration));
        using (var writer = manager.CreateFile(version, new SessionInfo()))
        {
            writer.Write(0.03125f);
            writer.Write(64);
            if (version == ReplayVersion.v1)
            {
                writer.Write(2f);
                writer.Write(64);
                for (int i = 0; i < 64; i++) writer.Write(0.03125f);
            }
            writer.Write("truck");
            writer.Write(7);
            writer.Write(1);
            writer.Write((short)RecorderID.MULTIPLE_TRANSFORMS);
            writer.Write((short)1);
            foreach (int index in new[] { 0, 32, 64 })
            {
                writer.Write(index);
                new ReplayTransformData { Position = new Vector3(index, 0, 0) }.Write(writer);
            }
            writer.Write(-1);
            writer.Write("@EF");
        }
    }

    [Fact]
    public void TransportPlaysPausesSeeksRewindsAndReportsProgress()
    {
        WriteReplay(ReplayVersion.v0);
        var replay = Replay(out var body);
        var events = new List<string>();
        replay.OnReplayPlay += () => events.Add("play");
        replay.OnReplayPause += () => events.Add("pause");
        replay.OnReplayProgress += progress => events.Add("progress " + progress);
        Assert.Equal(2f, replay.LastReplayTime);

        replay.StartReplay(0.5f);
        Assert.True(replay.IsPlaying);
        Assert.Equal(32, replay.CurrentReplayIndex);
        AssertNear(new Vector3(32, 0, 0), body.position);
        Host.Step();
        Assert.Equal(33, replay.CurrentReplayIndex);
        Assert.Equal(0.5f, replay.GetRealTimeCurrentPositionSlider(0.25f));

        replay.PauseReplay();
        Host.Step();
        Assert.Equal(33, replay.CurrentReplayIndex);
        replay.RewindToIndex(0.25f);
        Assert.Equal(16, replay.CurrentReplayIndex);
        AssertNear(Vector3.zero, body.position);
        replay.GoToIndex(1.0f);
        Assert.Equal(new[] { "play", "pause", "progress 0.5" }, events);

        replay.StartReplay(0.9f);
        Host.Step(10);
        Assert.False(replay.IsPlaying); // the end of the recording
        Assert.Equal(64, replay.CurrentReplayIndex);

        replay.StartReplay(0.25f);
        replay.GoToIndex(1.5f); // seeking and rewinding while it plays: it plays on from there
        Host.Step();
        Assert.Equal(49, replay.CurrentReplayIndex);
        replay.RewindToIndex(0.25f);
        Host.Step();
        Assert.Equal(17, replay.CurrentReplayIndex);
    }

    [Fact]
    public void HudTransportControlsPlayPauseAndSeekTheReplay()
    {
        WriteReplay(ReplayVersion.v0);
        var controls = new GameObject("Replay HUD").AddComponent<HDES_Replay>();
        controls.gameObject.AddComponent<HCOM_Replay>();
        controls.transform.SetParent(new GameObject("Screen").AddComponent<HScreen>().transform);
        controls.playButton = new GameObject("Play").AddComponent<HButton>();
        controls.pauseButton = new GameObject("Pause").AddComponent<HButton>();
        controls.slider = new GameObject("Slider").AddComponent<HSlider>();
        controls.replayTime = new GameObject("Time").AddComponent<UnityEngine.UI.Text>();
        var replay = Replay(out _);
        Assert.Equal("00:00 / 00:02", controls.replayTime.text);

        controls.slider.value = 0.25f;
        controls.playButton.OnPointerClick(new PointerEventData());
        Assert.Equal(new[] { false, true }, new[] { controls.playButton.gameObject.activeSelf, controls.pauseButton.gameObject.activeSelf });
        Host.Frame(1f);
        Assert.Equal(48, replay.CurrentReplayIndex);
        Assert.Equal("00:01 / 00:02", controls.replayTime.text);
        Assert.Equal(0.75f, controls.slider.value);

        controls.pauseButton.OnPointerClick(new PointerEventData());
        Assert.False(replay.IsPlaying);
        Assert.True(controls.playButton.gameObject.activeSelf);
        controls.slider.value = 0.25f; // the user drags the handle to a quarter
        controls.slider.OnDrag(new PointerEventData());
        Assert.Equal(16, replay.CurrentReplayIndex);
    }

    [Fact]
    public void VersionOnePlaybackFollowsRealTime()
    {
        WriteReplay(ReplayVersion.v1);
        var replay = Replay(out _);
        replay.StartReplay(0f);
        for (int frame = 0; frame < 4; frame++) Host.Frame(0.0625f); // two fixed steps a frame
        Assert.Equal(0.25f, replay.CurrentRealReplayTime, 5);
        Assert.Equal(7, replay.CurrentReplayIndex);
        Assert.Equal(0.125f, replay.CurrentRealReplayNormalized, 5);
    }

    [Fact]
    public void ReplayValuesAreInterpolatedOrHeld()
    {
        var floats = new ReplayDataCollection<ReplayFloatData>();
        floats.Add(0, new ReplayFloatData(1));
        floats.Add(8, new ReplayFloatData(3));
        floats.Add(200, new ReplayFloatData(5));
        floats.FinishTimeline(210);
        Assert.Equal(2f, floats.Get(4).Value, 5);
        Assert.Equal(3f, floats.Get(150).Value); // held: nothing was written in between
        Assert.Equal(5f, floats.Get(210).Value);
        var bools = new ReplayDataCollection<ReplayBoolData>();
        bools.Add(0, new ReplayBoolData(false));
        bools.Add(10, new ReplayBoolData(true));
        bools.FinishTimeline(10);
        Assert.False(bools.Get(9).Status);
    }
}
