/*
 * Serializable HUD settings, so Unity stores them with the component that owns an instance.
 */
using System;

namespace VehicleDatabase
{
    [Serializable]
    public class HudData
    {
        public bool usesXEGear;
        public float multiplier;
        public bool logear;
        public bool loPreviousGear;
    }
}
