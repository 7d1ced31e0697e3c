using agxDriveTrain;
using agxPowerLine;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.AGX
{
    /// <summary>Base of the AGX drive trains: the combustion engine and power line that a subclass builds, and their state.</summary>
    public abstract class DriveTrainController : BaseVehicleComponent
    {
        protected CombustionEngine _combustionEngine;
        protected PowerLine _powerLine;

        public virtual void StartEngine(bool enable)
        {
            if (_combustionEngine != null)
            {
                _combustionEngine.setEnable(enable);
            }
        }

        public bool IsEngineStarted()
        {
            return _combustionEngine != null && _combustionEngine.getEnable();
        }

        /// <summary>The drive train is working while its engine runs.</summary>
        public bool IsWorking()
        {
            return IsEngineStarted();
        }

        public float GetRPMCombustionEngineAGX()
        {
            return _combustionEngine != null ? (float)_combustionEngine.getRPM() : 0f;
        }

        public virtual bool IsGoingForward()
        {
            return GetCurrentSpeed() > 0;
        }

        /// <summary>Speed in km/h.</summary>
        public abstract float GetCurrentSpeed();
    }
}
