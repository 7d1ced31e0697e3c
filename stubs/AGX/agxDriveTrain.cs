// Stand-in for AGX Dynamics' agxDriveTrain: gears, gear boxes, clutches and the combustion engine keep what is set on
// them; what the solver would compute (engine rpm, air flow) is set by the host.
namespace agxDriveTrain
{
    public class Gear : agxPowerLine.Unit
    {
        private double _ratio = 1;

        public void setGearRatio(double ratio) { _ratio = ratio; }
        public double getGearRatio() { return _ratio; }
    }

    public class GearBox
    {
        private agx.RealVector _ratios = new agx.RealVector();
        private int _gear;

        public void setGearRatios(agx.RealVector ratios) { _ratios = ratios; }
        public void setGear(int gear) { _gear = gear; }
        public int getGear() { return _gear; }
    }

    public class DryClutch : agxPowerLine.Unit
    {
        private double _torqueCapacity;
        private double _timeConstant;
        private double _fraction;
        private bool _manualMode;
        private bool _autoLock;
        private bool _lock;
        private bool _engage;

        public void setTorqueCapacity(double capacity) { _torqueCapacity = capacity; }
        public double getTorqueCapacity() { return _torqueCapacity; }
        public void setTimeConstant(double timeConstant) { _timeConstant = timeConstant; }
        public void setFraction(double fraction) { _fraction = fraction; }
        public void setManualMode(bool manual) { _manualMode = manual; }
        public void setAutoLock(bool autoLock) { _autoLock = autoLock; }
        public void setLock(bool locked) { _lock = locked; }
        public void setEngage(bool engage) { _engage = engage; }
        public bool isEngaged() { return _engage; }
    }

    public class CombustionEngineParameters
    {
        public double displacementVolume;
        public double maxTorque;
        public double maxTorqueRPM;
        public double maxPower;
        public double maxPowerRPM;
        public double idleRPM;
        public double crankShaftInertia;

        /// <summary>The stand-in's preset for a large bulldozer diesel (a new object each call).</summary>
        public static CombustionEngineParameters CarterpillarBullDozer()
        {
            return new CombustionEngineParameters
            {
                displacementVolume = 0.0152,
                maxTorque = 2400,
                maxTorqueRPM = 1300,
                maxPower = 240000,
                maxPowerRPM = 1850,
                idleRPM = 700,
                crankShaftInertia = 1.5
            };
        }
    }

    public class CombustionEngine : agxPowerLine.Unit
    {
        private bool _enable;

        public CombustionEngine(CombustionEngineParameters parameters) { Parameters = parameters; }

        public CombustionEngineParameters Parameters { get; private set; }
        /// <summary>Set by the host: what the solver would compute.</summary>
        public double RPM { get; set; }
        public double CylinderAirMassFlow { get; set; }
        public double AirFuelRatio { get; set; } = 14.7;

        public double getRPM() { return RPM; }
        public double getCylinderAirMassFlow() { return CylinderAirMassFlow; }
        public double getAirFuelRatio() { return AirFuelRatio; }
        public void setEnable(bool enable) { _enable = enable; }
        public bool getEnable() { return _enable; }
        public void setThrottle(double throttle) { Throttle = throttle; }
        public double getThrottle() { return Throttle; }
        public double Throttle { get; private set; }
        public bool Disposed { get; private set; }
        /// <summary>
        /// Dispose here only raises the Disposed flag; in the AGX .NET bindings, Dispose releases
        /// the native engine object.
        /// </summary>
        public void Dispose() { Disposed = true; }
    }

    /// <summary>
    /// This stub gives the torque converter no members of its own, while the real AGX class has its
    /// own settings to configure it.
    /// </summary>
    public class TorqueConverter : agxPowerLine.Unit
    {
    }

    public class Differential : agxPowerLine.Unit
    {
        private bool _lock;

        public void setLock(bool locked) { _lock = locked; }
        public bool getLockEnabled() { return _lock; }
    }
}
