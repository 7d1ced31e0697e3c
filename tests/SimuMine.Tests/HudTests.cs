using TellaDor.HUD;
using TellaDor.Services.Telemetry;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HudTests : TestScene
{
    private readonly Transform screen;

    public HudTests()
    {
        screen = new GameObject("Screen").AddComponent<HScreen>().transform;
    }

    /// <summary>A HUD component with its descriptor, on its own GameObject on the screen.</summary>
    private TDescriptor Piece<TComponent, TDescriptor>() where TComponent : AbstractHComponent where TDescriptor : Component
    {
        var piece = new GameObject(typeof(TComponent).Name);
        piece.transform.SetParent(screen);
        piece.AddComponent<TComponent>();
        return piece.AddComponent<TDescriptor>();
    }

    private static T Widget<T>() where T : Component { return new GameObject(typeof(T).Name).AddComponent<T>(); }

    /// <summary>Starts the instructor seat; the simulation seat has published these values when the screen starts.</summary>
    private static TelemetryService Instructor(string settings, params (TelemetryId, float)[] values)
    {
        var telemetry = StartContext("SimMode=Instructor\nAlgorix_Enabled=false\n" + settings).Container.Resolve<TelemetryService>();
        foreach (var (id, value) in values) telemetry.SetValue(id, value);
        Host.Step();
        return telemetry;
    }

    [Fact]
    public void DashboardShowsTheRunningEnginesTelemetryAndBlanksOnceItStops()
    {
        var dashboard = Piece<HCOM_PI_BasicDashboard, HDES_IG_BasicDashboard>();
        Text[] readouts = { dashboard.gears = Widget<Text>(), dashboard.littleGear = Widget<Text>(), dashboard.retarder = Widget<Text>(), dashboard.rpm = Widget<Text>(), dashboard.velocity = Widget<Text>() };
        var telemetry = Instructor("Product_Has_ObserverPanel=true\n", (TelemetryId.MotorStatus, 1), (TelemetryId.IsAutomatic, 1), (TelemetryId.AutomaticGear, 3),
            (TelemetryId.GearShift, -1), (TelemetryId.Retarder, 2), (TelemetryId.RPM, 1500.4f), (TelemetryId.Velocity, 23.6f));

        Assert.Equal(new[] { "D", "R", "2", "1500", "24" }, System.Array.ConvertAll(readouts, readout => readout.text));
        telemetry.SetValue(TelemetryId.MotorStatus, 0);
        Host.Step();
        Assert.All(readouts, readout => Assert.Equal("", readout.text));
    }

    [Fact]
    public void DashboardIsRemovedWhereTheSettingsHaveNoObserverPanel()
    {
        var dashboard = Piece<HCOM_PI_BasicDashboard, HDES_IG_BasicDashboard>();
        Instructor("", (TelemetryId.MotorStatus, 1));
        Assert.False(dashboard.gameObject.activeSelf);
    }

    [Fact]
    public void SpeedReadoutShowsTheRoundedSpeedWhileTheEngineRuns()
    {
        var speed = Piece<HCOM_PI_SpeedNumbers, HDES_GP_SpeedNumbers>();
        speed.speedNumbers = Widget<Text>();
        var telemetry = Instructor("", (TelemetryId.MotorStatus, 1), (TelemetryId.Velocity, 12.6f));
        Assert.Equal("13", speed.speedNumbers.text);

        telemetry.SetValue(TelemetryId.MotorStatus, 0);
        Host.Step();
        Assert.Equal("", speed.speedNumbers.text);
    }

    [Fact]
    public void EngineTemperatureShowsWhileTheEngineRunsAndDropsWhenTheKeyIsOff()
    {
        var heating = Piece<HCOM_PI_HeatingSlider, HDES_GP_HeatingSlider>();
        heating.heatingSlider = Widget<Slider>();
        heating.heatingSlider.maxValue = 120;
        var telemetry = Instructor("", (TelemetryId.MotorStatus, 1), (TelemetryId.IgnitionKey, 1), (TelemetryId.EngineTemperature, 90));
        Assert.Equal(90, heating.heatingSlider.value);

        telemetry.SetValue(TelemetryId.IgnitionKey, -1);
        Host.Step();
        Assert.Equal(0, heating.heatingSlider.value);
    }

    [Fact]
    public void PedalsPanelShowsBrakesAndGasAsPercentages()
    {
        var pedals = Piece<HCOM_PI_Minesim_Pedals, HDES_PI_Minesim_Pedals>();
        pedals.manualRetarderSlider = Widget<Slider>();
        pedals.brakeMecSlider = Widget<Slider>();
        pedals.brakesSlider = Widget<Slider>();
        pedals.gasSlider = Widget<Slider>();
        pedals.eBrakesPercentageText = Widget<TextMeshProUGUI>();
        pedals.brakesPercentageText = Widget<TextMeshProUGUI>();
        pedals.gasPercentageText = Widget<TextMeshProUGUI>();
        Instructor("", (TelemetryId.BrakeMec, 0.5f), (TelemetryId.ManualRetarder, 0.25f), (TelemetryId.BrakePedal, 0.3f), (TelemetryId.GasPedal, 0.756f));

        Assert.Equal(new[] { "30%", "30%", "76%" }, new[] { pedals.eBrakesPercentageText.text, pedals.brakesPercentageText.text, pedals.gasPercentageText.text });
        Assert.Equal(0.756f, pedals.gasSlider.value);
    }

    [Fact]
    public void OpenUrlButtonIsShownWhenAvailableAndOpensTheSetAddress()
    {
        var help = Piece<HCOM_openURLFromButton, HDES_OpenURLFromButton>();
        help.AvailabilityConfigKey = "Help_Available";
        help.URLConfigKey = "Help_URL";
        help.button = Widget<Button>();
        help.button.gameObject.SetActive(false);
        Instructor("Help_Available=true\nHelp_URL=http://127.0.0.1/help\n");

        Assert.True(help.button.gameObject.activeSelf);
        help.button.OnPointerClick();
        Assert.Equal("http://127.0.0.1/help", Application.LastOpenedURL);
    }
}
