/*
 * Mirrors pedal and brake telemetry onto sliders and percentage labels. It polls every frame and
 * writes to the UI only when a value differs from the one last shown. Vehicles exposing a BrakeMec
 * id show an e-brake percentage that combines the manual retarder and the mechanical brake. Other
 * vehicles show the emergency brake alone on the same slider and label. The brake pedal and the
 * gas pedal each drive their own slider and percentage.
 */
using TMPro;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class HCOM_PI_Minesim_Pedals : GenericPanelHandlerPI
    {
        private HDES_PI_Minesim_Pedals _descriptor;
        /// <summary>
        /// Cached last-shown values, all starting at 0, so a reading of exactly 0 is not written
        /// until a nonzero value has been shown.
        /// </summary>
        private float manualRetarderValueNorm;        
        private float brakeMecValueNorm;
        private float brakeValueNorm;
        private float gasValueNorm;    

        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descriptor = (HDES_PI_Minesim_Pedals) descriptor;
            
            base.InitializeComponent(screen, descriptor);

            Initialized = true;
        }

        protected override void Update()
        {
            CheckValues();         
        }
        
        private void CheckValues()
        {
            
            if (_telemetryService.ContainsId(Services.Telemetry.TelemetryId.BrakeMec))
            {
                if (_telemetryService.TryGetValue(Services.Telemetry.TelemetryId.ManualRetarder, out var manualRetarderValue))
                {
                    // The cache is updated only when both the slider and the label exist; if
                    // either is missing, the value is read and dropped again each frame.
                    if (manualRetarderValue != manualRetarderValueNorm && _descriptor.manualRetarderSlider != null && _descriptor.eBrakesPercentageText != null)
                    {
                        manualRetarderValueNorm = manualRetarderValue;
                        _descriptor.manualRetarderSlider.value = manualRetarderValueNorm;
                        // Weighted mix of the two cached values, 80 for the retarder and 20 for
                        // the mechanical brake. For example, retarder 0.5 and brake 1 give 40 + 20
                        // = "60%". Whichever value changes rewrites the shared label using the
                        // other's cached value.
                        _descriptor.eBrakesPercentageText.text = ((manualRetarderValueNorm * 80) + (brakeMecValueNorm * 20)).ToString("F0") + "%";
                    }
                }

                if (_telemetryService.TryGetValue(Services.Telemetry.TelemetryId.BrakeMec, out float brakeMecValue))
                {
                    if (brakeMecValue != brakeMecValueNorm && _descriptor.brakeMecSlider != null && _descriptor.eBrakesPercentageText != null)
                    {
                        brakeMecValueNorm = brakeMecValue;
                        _descriptor.brakeMecSlider.value = brakeMecValueNorm;
                        _descriptor.eBrakesPercentageText.text = ((manualRetarderValueNorm * 80) + (brakeMecValueNorm * 20)).ToString("F0") + "%";
                    }
                }
            }
            else
            {
                if (_telemetryService.TryGetValue(Services.Telemetry.TelemetryId.EmergencyBrake, out var brakeMecValue))
                {
                    if (brakeMecValue != brakeMecValueNorm && _descriptor.brakeMecSlider != null && _descriptor.eBrakesPercentageText != null)
                    {
                        brakeMecValueNorm = brakeMecValue;
                        _descriptor.brakeMecSlider.value = brakeMecValueNorm;
                        // The emergency brake alone is scaled by 100, so 0.25 shows "25%". It
                        // shares brakeMecValueNorm and brakeMecSlider with the BrakeMec path.
                        _descriptor.eBrakesPercentageText.text = (brakeMecValueNorm * 100).ToString("F0") + "%";
                    }
                }
            }

            if (_telemetryService.TryGetValue(Services.Telemetry.TelemetryId.BrakePedal, out float brakeValue))
            {
                if (brakeValue != brakeValueNorm && _descriptor.brakesSlider != null && _descriptor.brakesPercentageText != null)
                {
                    brakeValueNorm = brakeValue;
                    _descriptor.brakesSlider.value = brakeValueNorm;
                    // "F0" rounds to a whole number, so 0.456 becomes "46%".
                    _descriptor.brakesPercentageText.text = (brakeValueNorm * 100).ToString("F0") + "%";
                }
            }

            if (_telemetryService.TryGetValue(Services.Telemetry.TelemetryId.GasPedal, out float gasValue))
            {
                if (gasValue != gasValueNorm && _descriptor.gasSlider != null && _descriptor.gasPercentageText != null)
                {
                    gasValueNorm = gasValue;
                    _descriptor.gasSlider.value = gasValueNorm;
                    _descriptor.gasPercentageText.text = (gasValueNorm * 100).ToString("F0") + "%";
                }
            }
        }
    }

}
