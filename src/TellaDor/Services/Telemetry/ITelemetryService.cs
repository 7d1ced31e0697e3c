/*
 * Defines lookup of float telemetry values by TelemetryId, including a presence check and a
 * try-get form.
 */
namespace TellaDor.Services.Telemetry
{
    public interface ITelemetryService : IService
    {
        bool ExistsTelemetryInfo();
        bool TryGetValue(TelemetryId id, out float value);
        bool ContainsId(TelemetryId id);
        float GetValue(TelemetryId id);
    }
}
