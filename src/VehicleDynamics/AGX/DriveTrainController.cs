/*
 * Init runs the one-time Initialize, which loads engine parameters from the assigned asset or from
 * a built-in default. After that, Unity's Update calls CalculateCustomRPM every frame. Engine
 * queries return false or 0 until _combustionEngine exists. The current speed, which every speed
 * query here builds on, comes from the subclass.
 */
using agxDriveTrain;
using agxPowerLine;
using UnityEngine;
using VehicleDynamics.ComponentBasedModel;

namespace VehicleDynamics.AGX
{
    /// <summary>Base of the AGX drive trains: a subclass builds its engine and power line in Initialize.</summary>
    public abstract class DriveTrainController : BaseVehicleComponent
    {
        [SerializeField]
        protected bool allowExternalInput;
        [SerializeField]
        protected CombustionParametersScriptableObject _parameters;
        [SerializeField]
        protected float maxSpeed = 71; // in km/h
        [SerializeField]
        protected float _minRPM = 800;
        [SerializeField]
        protected float _maxRPM = 2000;
        // Seconds the shown rpm takes to reach the engine's
        [SerializeField]
        protected float rpmAnimModifier = 0.5f;

        protected CombustionEngine _combustionEngine;
        protected CombustionEngineParameters _engineParameters;
        protected PowerLine _powerLine;
        protected float desiredRPM;
        protected float customRPM;
        protected float _mass;
        /// <summary>
        /// Set by Initialize. It prevents a second initialization and keeps CalculateCustomRPM from
        /// running before the parameters are loaded.
        /// </summary>
        private bool _isInitialized;

        public override void Init()
        {
            OnFinishSpawn();
        }

        // Builds the drive train; subclasses call this first, then build their power line on _engineParameters
        protected virtual bool Initialize()
        {
            // When no asset is assigned, the library's built-in parameter set is used instead.
            _engineParameters = _parameters != null ? _parameters.GetParameters() : CombustionEngineParameters.CarterpillarBullDozer();
            _isInitialized = true;
            return true;
        }

        /// <summary>
        /// Unity calls this every frame by itself, not through ConfigurableVehicle's OnUpdate, so
        /// it runs whether or not a container drives the component.
        /// </summary>
        protected virtual void Update()
        {
            if (_isInitialized)
            {
                CalculateCustomRPM();
            }
        }

        public virtual void OnStartSpawn()
        {
        }

        /// <summary>
        /// Reached through Init; the flag makes repeated spawn notifications initialize only once.
        /// </summary>
        public virtual void OnFinishSpawn()
        {
            if (!_isInitialized)
            {
                Initialize();
            }
        }

        protected virtual void CalculateCustomRPM()
        {
        }

        protected agxSDK.Simulation GetSimulation()
        {
            return AGXUnity.Simulation.Instance.Native;
        }

        protected void CalculateMass()
        {
            // Reset before summing, so repeated calls return the total instead of accumulating.
            // Bodies on inactive objects are not counted; for example, bodies of 20000 and 5000
            // give 25000.
            _mass = 0;
            foreach (AGXUnity.RigidBody body in GetComponentsInChildren<AGXUnity.RigidBody>())
            {
                _mass += body.MassProperties.Mass.Value;
            }
        }

        /// <summary>
        /// Does nothing until a subclass has built the engine.
        /// </summary>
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

        public bool IsWorking()
        {
            return IsEngineStarted();
        }

        public float GetRPMCombustionEngineAGX()
        {
            return _combustionEngine != null ? (float)_combustionEngine.getRPM() : 0f;
        }

        public virtual void SetThrottle(float throttle)
        {
            _combustionEngine.setThrottle(throttle);
        }

        // A pressed clutch pedal disengages the gearbox's clutch
        public virtual void SetClutch(bool enabler)
        {
            // Looked up on this same GameObject at every call. Without a gearbox or a clutch, the
            // call has no effect.
            XEGearBox gearBox = GetComponent<XEGearBox>();
            if (gearBox != null && gearBox.clutch != null)
            {
                // A released pedal (false) engages the clutch again.
                gearBox.clutch.setEngage(!enabler);
            }
        }

        public virtual void SetBrake(float value)
        {
        }

        /// <summary>
        /// Only a strictly positive speed counts, so a vehicle at rest is not going forward. The
        /// sign convention comes from the subclass's GetCurrentSpeed.
        /// </summary>
        public virtual bool IsGoingForward()
        {
            return GetCurrentSpeed() > 0;
        }

        public abstract float GetCurrentSpeed();

        /// <summary>
        /// Not clamped: with maxSpeed 71, a speed of 35.5 gives 0.5, 80 gives about 1.13, and
        /// reversing gives a negative value.
        /// </summary>
        public float GetNormalizedSpeed()
        {
            return GetCurrentSpeed() / maxSpeed;
        }
    }
}
