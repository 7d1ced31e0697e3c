/*
 * Keeps the latest float for each telemetry id and passes these values between seats through the
 * network message service. Initialize decides the role. In simulation mode it waits for a
 * TELEMETRY_REQUEST and remembers the sending connection; after that, every Tick sends the whole
 * table to that one connection. In instructor mode it registers a handler, sends the request, and
 * then merges each received table into its own. The service becomes ready on the first value that
 * is set or received.
 */
using System.Collections.Generic;
using TellaDor.Services.Network.Messages;
using TellaDor.SimulatorModes;
using UnityEngine.Networking;
using Zenject;

namespace TellaDor.Services.Telemetry
{
    /// <summary>Holds the latest value of each telemetry id; the simulation seat sends its values to the instructor seat that asked.</summary>
    public class TelemetryService : ITelemetryService, IInitializable, ITickable
    {
        [Inject] private ISimulatorModes _simulatorModes;
        [Inject] private INetworkMessageService _netService;

        private readonly Dictionary<TelemetryId, float> _values = new Dictionary<TelemetryId, float>();
        private NetworkConnection _instructor;

        public string ServiceName
        {
            get { return "TelemetryService"; }
        }

        public bool IsServiceReady { get; private set; }
        public event ServiceReady OnServiceReady;
        public event ServiceInitializationFailed OnServiceFailed;

        public void Initialize()
        {
            if (_simulatorModes.IsSimulationMode())
            {
                // A later request replaces the stored connection, so only the most recent
                // requester receives telemetry.
                _netService.RegisterServerMessageHandler(NetMessageType.TELEMETRY_REQUEST, message => _instructor = message.conn);
            }
            else if (_simulatorModes.IsInstructorMode())
            {
                _netService.RegisterClientMessageHandler<TelemetryNetMessage>(NetMessageType.TELEMETRY, TelemetryReceived);
                _netService.ClientSendMessageToServer(NetMessageType.TELEMETRY_REQUEST, new EmptyNetMessage());
            }
        }

        public void Tick()
        {
            if (_instructor != null)
            {
                // Sends every id ever stored on each tick; entries are never removed from the
                // table.
                _netService.ServerSendMessageToClient(_instructor, NetMessageType.TELEMETRY, new TelemetryNetMessage(_values));
            }
        }

        public void SetValue(TelemetryId id, float value)
        {
            _values[id] = value;
            Ready();
        }

        private void TelemetryReceived(BaseNetMessage message)
        {
            foreach (KeyValuePair<TelemetryId, float> entry in ((TelemetryNetMessage)message).values)
            {
                // Merges instead of replacing: an id missing from a message keeps its earlier
                // value.
                _values[entry.Key] = entry.Value;
            }
            Ready();
        }

        private void Ready()
        {
            if (!IsServiceReady)
            {
                IsServiceReady = true;
                // Raised only once, because later calls find IsServiceReady already true.
                OnServiceReady?.Invoke(this);
            }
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
            // An unknown id leaves value at float's default, so GetValue returns 0 for it. Use
            // TryGetValue or ContainsId to tell that apart from a stored 0.
            _values.TryGetValue(id, out value);
            return value;
        }
    }
}
