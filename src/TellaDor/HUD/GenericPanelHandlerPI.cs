/*
 * Base for HUD panels that follow the ignition key and engine state. After the screen initializes
 * a panel and SetInitialValues runs, each Update polls telemetry and calls OnIgnitionKey or
 * OnEngineRunning only when the reading differs from the stored value. An override must call base,
 * or the stored value never updates and its hook fires on every Update.
 */
using TellaDor.Services.Telemetry;
using Zenject;

namespace TellaDor.HUD
{
    public abstract class GenericPanelHandlerPI : AbstractHComponent
    {
        [Inject] protected ITelemetryService _telemetryService;

        protected bool Initialized { get; set; }
        protected bool IsEngineRunning { get; set; }
        protected int KeyState { get; set; }

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            base.InitializeComponent(screen, descriptor);
            SetInitialValues();
        }

        protected virtual void SetInitialValues()
        {
        }

        protected virtual void OnIgnitionKey(int keyState)
        {
            KeyState = keyState;
        }

        protected virtual void OnEngineRunning(bool isEngineRunning)
        {
            IsEngineRunning = isEngineRunning;
        }

        protected virtual void Update()
        {
            // A missing reading counts as 0, so KeyState stays 0 and no key change is raised until
            // telemetry reports something else.
            int keyState = GetValue(TelemetryId.IgnitionKey, 0);
            if (keyState != KeyState)
            {
                OnIgnitionKey(keyState);
            }
            bool isEngineRunning = GetValue(TelemetryId.MotorStatus, 0) == 1;
            if (isEngineRunning != IsEngineRunning)
            {
                OnEngineRunning(isEngineRunning);
            }
        }

        protected int GetValue(TelemetryId id, int defaultValue)
        {
            // The float is truncated toward zero, so 1.9 reads as 1, and an engine value of 0.5 is
            // not running.
            return _telemetryService.TryGetValue(id, out float value) ? (int)value : defaultValue;
        }
    }
}
