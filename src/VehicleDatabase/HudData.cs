using System;

namespace VehicleDatabase
{
    /// <summary>How the HUD shows a vehicle's gear: from the XE gearbox or the gear shift, and the gear shown per gear step.</summary>
    [Serializable]
    public class HudData
    {
        public bool usesXEGear;
        public float multiplier;
        public bool logear;
        public bool loPreviousGear;
    }
}
