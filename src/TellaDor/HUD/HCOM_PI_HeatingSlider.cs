/*
 * Shows engine temperature on a slider. Each frame the temperature is polled, and it is pushed to
 * the slider only when it changed and the engine is running with the ignition key at 0 or above. A
 * key state of -1 resets the slider to 0 through SetInitialValues. When the engine starts, the
 * current ignition key reading is replayed so the slider catches up at once.
 */
using UnityEngine;

using TellaDor.Services.Telemetry;

namespace TellaDor.HUD
{
    public class HCOM_PI_HeatingSlider : GenericPanelHandlerPI
    {
        private HDES_GP_HeatingSlider _descriptor;

        /// <summary>
        /// Last temperature seen. It starts at 0, so a first reading of exactly 0 does not count as
        /// a change.
        /// </summary>
        private float _engineTemperature;

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descriptor = (HDES_GP_HeatingSlider) descriptor;

            base.InitializeComponent(screen, descriptor);

            Initialized = true;
        }

        protected override void SetInitialValues()
        {
            base.SetInitialValues();

            _descriptor.heatingSlider.value = 0;
        }

        private void OnEngineTemperature(float value)
        { 
            if(_descriptor.heatingSlider == null){return;}
        
            if(IsEngineRunning && KeyState >= 0)
            {
                SetEngineHeatingValue(value);
            }
        }

        protected override void OnIgnitionKey(int keyState)
        {
            KeyState = keyState;

            if (KeyState >= 0)
            {
                if (_descriptor.heatingSlider != null)
                {
                    // Reads the current temperature directly, so the slider updates without
                    // waiting for a change; this path does not check IsEngineRunning.
                    SetEngineHeatingValue(_telemetryService.GetValue(TelemetryId.EngineTemperature));
                }
            }
            else if (KeyState == -1)
            {
                SetInitialValues();
            }
        }

        private void SetEngineHeatingValue(float value)
        {
            _descriptor.heatingSlider.value = value;
        }

        protected override void OnEngineRunning(bool isEngineRunning)
        {
            IsEngineRunning = isEngineRunning;

            if (IsEngineRunning)
            {
                // Uses a default of 0 when IgnitionKey is read, which passes the KeyState >= 0
                // check.
                OnIgnitionKey(this.GetValue(TelemetryId.IgnitionKey, 0));
            }
        }

        private void CheckValues()
        {
            if (_descriptor.heatingSlider != null && _telemetryService.TryGetValue(TelemetryId.EngineTemperature, out float engineTemperature))
            {
                // The cache is updated even when OnEngineTemperature then skips the slider because
                // the engine is off, so that reading is not applied later unless it changes again.
                if (_engineTemperature != engineTemperature)
                {
                    _engineTemperature = engineTemperature;
                    OnEngineTemperature(engineTemperature);
                }
            }
        }

        protected override void Update()
        {
            // Nothing runs before InitializeComponent sets Initialized, including the base update.
            if (!Initialized) { return; }
            
            base.Update();

            CheckValues();
        }

        public override void ShowComponent(object screenData)
        {
            
        }
    }
}
