using System.Collections.Generic;
using Zenject;

namespace TellaDor.Services.Telemetry
{
    /// <summary>Holds the latest value of each telemetry id; ready once the scene has started it.</summary>
    public class TelemetryService : ITelemetryService, IInitializable
    {
        private readonly Dictionary<TelemetryId, float> _values = new Dictionary<TelemetryId, float>();

        public string ServiceName
        {
            get { return "TelemetryService"; }
        }

        public bool IsServiceReady { get; private set; }
        public event ServiceReady OnServiceReady;
        public event ServiceInitializationFailed OnServiceFailed;

        public void Initialize()
        {
            IsServiceReady = true;
            OnServiceReady?.Invoke(this);
        }

        public void SetValue(TelemetryId id, float value)
        {
            _values[id] = value;
        }

        public bool ExistsTelemetryInfo()
        {
            return _values.Count > 0;
        }

        public bool TryGetValue(TelemetryId id, out float value)
        {
            return _values.TryGetValue(id, out value);
        }

        public bool ContainsId(TelemetryId id)
        {
            return _values.ContainsKey(id);
        }

        public float GetValue(TelemetryId id)
        {
            float value;
            _values.TryGetValue(id, out value);
            return value;
        }
    }
}
