using TellaDor.HUD;
using TellaDor.Services.Telemetry;
using TellaDor.Vehicles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VehicleDatabase;
using VehicleDynamics;
using Xunit;

public class HudTests : TestScene
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts with no screen.
    /// </summary>
    private Transform screen;

    /// <summary>A HUD component with its descriptor, on its own GameObject on the screen (made with the first one).</summary>
    private TDescriptor Piece<TComponent, TDescriptor>() where TComponent : AbstractHComponent where TDescriptor : Component
    {
        if (screen == null)
        {
            screen = new GameObject("Screen").AddComponent<HScreen>().transform;
        }
        var piece = new GameObject(typeof(TComponent).Name);
        piece.transform.SetParent(screen);
        piece.AddComponent<TComponent>();
        return piece.AddComponent<TDescriptor>();
    }

    private static T Widget<T>() where T : Component { return new GameObject(typeof(T).Name).AddComponent<T>(); }

    /// <summary>Starts the instructor seat and its first frame.</summary>
    private static void Instructor(string settings)
    {
        // Algorix is left off: only the instructor seat starts here.
        StartContext("SimMode=Instructor\nAlgorix_Enabled=false\n" + settings);
        Host.Step();
    }

    /// <summary>
    /// Both seats, as the loopback network joins them. The simulation seat: a dozer with the part that publishes its
    /// telemetry. The instructor seat: its vehicle, whose HUD data show the XE gearbox's gear, and its screen's panels.
    /// </summary>
    [Fact]
    public void InstructorPanelsShowTheSimulatorsRunningDozer()
    {
        var dozer = DriveTrainTests.Dozer(out _);
        dozer.gameObject.AddComponent<TelemetryProducer>();
        // The simulation seat starts first, with the dozer and its telemetry part in place.
        StartContext("SimMode=Simulator\nAlgorix_Enabled=false\n");

        // With usesXEGear the gear readout shows the XE gearbox's gear.
        new GameObject("InstructorVehicle").AddComponent<UserVehicle>().gameObject.AddComponent<UserVehicleHelper>().HudData.usesXEGear = true;
        var dashboard = Piece<HCOM_PI_BasicDashboard, HDES_IG_BasicDashboard>();
        Text[] readouts = { dashboard.gears = Widget<Text>(), dashboard.littleGear = Widget<Text>(), dashboard.retarder = Widget<Text>(), dashboard.rpm = Widget<Text>(), dashboard.velocity = Widget<Text>() };
        var speed = Piece<HCOM_PI_SpeedNumbers, HDES_GP_SpeedNumbers>();
        speed.speedNumbers = Widget<Text>();
        var heating = Piece<HCOM_PI_HeatingSlider, HDES_GP_HeatingSlider>();
        heating.heatingSlider = Widget<Slider>();
        var pedals = Piece<HCOM_PI_Minesim_Pedals, HDES_PI_Minesim_Pedals>();
        pedals.brakeMecSlider = Widget<Slider>();
        pedals.brakesSlider = Widget<Slider>();
        pedals.gasSlider = Widget<Slider>();
        pedals.eBrakesPercentageText = Widget<TextMeshProUGUI>();
        pedals.brakesPercentageText = Widget<TextMeshProUGUI>();
        pedals.gasPercentageText = Widget<TextMeshProUGUI>();
        // Without Product_Has_ObserverPanel the dashboard is deactivated.
        StartContext("SimMode=Instructor\nAlgorix_Enabled=true\nProduct_Has_ObserverPanel=true\n");

        Host.Step(); // the dozer is built; the instructor's request reaches the simulator
        dozer.StartEngine(true);
        Get<agxDriveTrain.CombustionEngine>(dozer, "_combustionEngine").RPM = 1500;
        dozer.GetComponent<DozerGearBox>().SetFMode();
        dozer.GetComponent<AGXUnity.RigidBody>().LinearVelocity = new Vector3(2, 0, 0);
        dozer.NormalizedThrotle = 0.6f;
        dozer.GetComponent<XEBrakes>().NormalizedBrake = 0.4f;
        Host.Step(2); // the simulator's telemetry arrives at the frame's end; the panels show it the next frame

        // The readouts are gears, little gear, retarder, rpm and velocity; 2 m/s is 7.2 km/h,
        // shown as 7.
        Assert.Equal(new[] { "D", "1", "", "1500", "7" }, System.Array.ConvertAll(readouts, readout => readout.text));
        Assert.Equal("7", speed.speedNumbers.text);
        // Brake 0.4 and throttle 0.6 show as whole percentages.
        Assert.Equal(new[] { "40%", "60%" }, new[] { pedals.brakesPercentageText.text, pedals.gasPercentageText.text });
        Assert.Equal(0.6f, pedals.gasSlider.value);
        Assert.Equal(0, heating.heatingSlider.value); // no part computes the engine temperature

        // With the engine off, every readout is emptied.
        dozer.StartEngine(false);
        Host.Step(2);
        Assert.All(readouts, readout => Assert.Equal("", readout.text));
        Assert.Equal("", speed.speedNumbers.text);
    }

    [Fact]
    public void InstructorPanelsAreRemovedWhenTheSimulatorsVehiclePublishesNothing()
    {
        new GameObject("SimulatorVehicle").AddComponent<UserVehicle>();
        StartContext("SimMode=Simulator\nAlgorix_Enabled=false\n");
        new GameObject("InstructorVehicle").AddComponent<UserVehicle>().gameObject.AddComponent<UserVehicleHelper>();
        var dashboard = Piece<HCOM_PI_BasicDashboard, HDES_IG_BasicDashboard>();
        var speed = Piece<HCOM_PI_SpeedNumbers, HDES_GP_SpeedNumbers>();
        speed.speedNumbers = Widget<Text>();
        StartContext("SimMode=Instructor\nAlgorix_Enabled=true\nProduct_Has_ObserverPanel=true\n");

        Host.Step(3); // the request reaches the simulator; its empty answer arrives at the second frame's end; the readout goes at the next
        // The dashboard is only deactivated, while the speed panel is destroyed.
        Assert.False(dashboard.gameObject.activeSelf);
        // Unity's == reports a destroyed component as null.
        Assert.True(speed == null);
    }

    [Fact]
    public void DashboardIsRemovedWhereTheSettingsHaveNoObserverPanel()
    {
        var dashboard = Piece<HCOM_PI_BasicDashboard, HDES_IG_BasicDashboard>();
        Instructor("");
        Assert.False(dashboard.gameObject.activeSelf);
    }

    [Fact]
    public void OpenUrlButtonIsShownWhenAvailableAndOpensTheSetAddress()
    {
        var help = Piece<HCOM_openURLFromButton, HDES_OpenURLFromButton>();
        help.AvailabilityConfigKey = "Help_Available";
        help.URLConfigKey = "Help_URL";
        help.button = Widget<Button>();
        // Hidden first, so the assert below shows that the component shows it.
        help.button.gameObject.SetActive(false);
        Instructor("Help_Available=true\nHelp_URL=http://127.0.0.1/help\n");

        Assert.True(help.button.gameObject.activeSelf);
        help.button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
        Assert.Equal("http://127.0.0.1/help", Application.LastOpenedURL);
    }
}
