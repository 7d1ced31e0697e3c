namespace TellaDor.Services.Telemetry
{
    /// <summary>The values the simulation seat publishes for the instructor seat.</summary>
    public enum TelemetryId
    {
        IsBladeDigging,
        IsRipperDigging,
        IsExcavatorDigging,
        IsShovelDigging,
        MassLoaded,
        Velocity,
        RPM,
        MotorStatus,
        IsAutomatic,
        AutomaticGear,
        GearShift,
        XEGear,
        Retarder,
        EngineTemperature,
        IgnitionKey,
        BrakeMec,
        ManualRetarder,
        EmergencyBrake,
        BrakePedal,
        GasPedal
    }
}
