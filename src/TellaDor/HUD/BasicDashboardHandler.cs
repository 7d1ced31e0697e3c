/*
 * Writes dashboard readouts into the text fields of the descriptor it is built with. Gears appear
 * as labels or whole numbers, RPM and speed are rounded to integers, and the retarder text is
 * shown or hidden. ShutOffDisplay blanks every readout and sets _isShutoff.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VehicleDynamics;

namespace TellaDor.HUD
{
    public class BasicDashboardHandler
    {
        private readonly HDES_IG_BasicDashboard _descriptor;

        public bool _isShutoff;

        public BasicDashboardHandler(HDES_IG_BasicDashboard descriptor)
        {
            _descriptor = descriptor;
        }

        public void RemoveController(bool active, GameObject controller)
        {
            controller.SetActive(active);
        }

        public void SetAutomaticGear(Text gears, int gear)
        {
            // An integer defined in GearboxAutomaticGear shows its member name; any other value
            // blanks the text.
            gears.text = Enum.IsDefined(typeof(GearboxAutomaticGear), gear) ? ((GearboxAutomaticGear)gear).ToString() : string.Empty;
        }

        public void SetGear(Text littleGear, float gear, bool hasHelper, float multiplier, bool logear, bool loPreviousGear)
        {
            // With the helper and a nonzero multiplier, gear 2.4 times 2 is 4.8 and shows 5;
            // otherwise the raw gear is rounded, with 0 shown as N and any negative as R.
            int shown = Mathf.RoundToInt(hasHelper && multiplier != 0 ? gear * multiplier : gear);
            littleGear.text = shown == 0 ? "N" : shown < 0 ? "R" : shown.ToString();
        }

        public void SetRetarder(bool active, string value)
        {
            _descriptor.retarder.gameObject.SetActive(active);
            _descriptor.retarder.text = value;
        }

        public void SetRPM(float rpm)
        {
            // Mathf.RoundToInt rounds halves to the even number, so 2.5 shows 2 and 3.5 shows 4.
            _descriptor.rpm.text = Mathf.RoundToInt(rpm).ToString();
        }

        public void SetVelocity(float velocity)
        {
            _descriptor.velocity.text = Mathf.RoundToInt(velocity).ToString();
        }

        public void ShutOffDisplay()
        {
            // Clears all five readouts, so each of them must be assigned on the descriptor.
            foreach (Text readout in new[] { _descriptor.gears, _descriptor.littleGear, _descriptor.retarder, _descriptor.rpm, _descriptor.velocity })
            {
                readout.text = string.Empty;
            }
            _isShutoff = true;
        }
    }
}
