namespace TellaDor.Services.Telemetry
{
    /// <summary>The simulation seat's values (flags as 0 or 1), as the instructor seat receives them.</summary>
    public interface ITelemetryService : IService
    {
        bool ExistsTelemetryInfo();
        bool TryGetValue(TelemetryId id, out float value);
        bool ContainsId(TelemetryId id);
        /// <summary>The value of an id, or 0 if the simulation seat has not published it.</summary>
        float GetValue(TelemetryId id);
    }
}
