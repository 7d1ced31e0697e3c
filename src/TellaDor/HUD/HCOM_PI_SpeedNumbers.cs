/*
 * Shows vehicle velocity as a whole number in a text field while motor status reads 1, and clears
 * the text once when it reads anything else. It waits for the telemetry service to be ready, and
 * destroys its game object when no telemetry info exists.
 */
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using UnityEngine;
using Zenject;

namespace TellaDor.HUD
{
    public class HCOM_PI_SpeedNumbers : AbstractHComponent
    {
        [Inject]
        private ITelemetryService _telemetryService;
        private HDES_GP_SpeedNumbers speedNumbersDescr;
        private bool _initialized;
        private bool _enabled;
        /// <summary>
        /// Makes the clear happen once per shutoff rather than every frame; it is reset when motor
        /// status reads 1 again.
        /// </summary>
        private bool _isShutoff;
        

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            base.InitializeComponent(screen, descriptor);
            
            speedNumbersDescr = descriptor as HDES_GP_SpeedNumbers;
            
            if (_telemetryService.IsServiceReady)
            {
                CheckTelemetry();
            }
            else
            {
                _telemetryService.OnServiceReady += OnServiceReady;
            }
        }
        
        private void OnServiceReady(IService service)
        {
            _telemetryService.OnServiceReady -= OnServiceReady;
            CheckTelemetry();
        }

        private void OnDestroy()
        {
            // Drops the ready handler if the object is destroyed before the service became ready.
            _telemetryService.OnServiceReady -= OnServiceReady;
        }
        
        private void CheckTelemetry()
        {
            if (!_telemetryService.ExistsTelemetryInfo())
            {
                _enabled = false;
                // Unity's Destroy takes effect later in the frame, so the lines after it still
                // run.
                Destroy(gameObject);
            }

            _initialized = true;
        }

        public override void ShowComponent(object screenData)
        {
            
        }
        
        private void Update()
        {
            if (_initialized)
            {
                SetTelemetry();
            }
        }
        
        private void SetTelemetry()
        {
            if (_telemetryService.GetValue(TelemetryId.MotorStatus) == 1)
            {
                // Mathf.RoundToInt rounds to the nearest integer, with halves going to even, so
                // 42.5 shows "42".
                speedNumbersDescr.speedNumbers.text = Mathf.RoundToInt(_telemetryService.GetValue(TelemetryId.Velocity)).ToString();
               
                _isShutoff = false;
            }
            else if(!_isShutoff)
            { 
                speedNumbersDescr.speedNumbers.text = string.Empty;
                _isShutoff = true;
            }
        }
    }
}
