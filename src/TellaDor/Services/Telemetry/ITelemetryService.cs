namespace TellaDor.Services.Telemetry
{
    /// <summary>The simulation seat's values (flags as 0 or 1), as the instructor seat receives them.</summary>
    public interface ITelemetryService : IService
    {
        bool ExistsTelemetryInfo();
        bool TryGetValue(TelemetryId id, out float value);
    }
}
