/*
 * Lists the telemetry values by id; members take 0 to 19 in order, so inserting one shifts the
 * numbers of all that follow.
 */
namespace TellaDor.Services.Telemetry
{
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
