/*
 * Holds an AGX combustion engine and power line that subclasses create, and tracks RPM, fuel use
 * and ignition each frame. Update samples RPM, integrates fuel, and enables or disables the native
 * engine from the ignition flags. Subclasses supply brake, throttle, clutch and speed, and must
 * set _combustionEngine before Update runs.
 */
using agxDriveTrain;
using agxPowerLine;
using agxSDK;
using UnityEngine;

public abstract class CombustionEngineBase : AGXUnity.ScriptComponent
{
    [SerializeField]
    protected bool allowExternalInput;
    protected CombustionEngine _combustionEngine;
    protected PowerLine _powerLine;
    [SerializeField]
    protected float maxSpeed = 71; // in km/h

    [Tooltip("Powertrain enabled gets throttle input and provides output torque")]
    public bool PowerTrainEnabled = true;

    [SerializeField]
    protected CombustionParametersScriptableObject _parameters;
    [SerializeField]
    protected float _rpm;
    [SerializeField]
    protected double _totalFuel;
    [SerializeField]
    protected float _mass;

    [SerializeField]
    public bool IgnitionCmd;
    public bool IgnitionEnabled;
    private bool EngineRunning = false;
    public bool IsRunning { get => EngineRunning; }

    protected void Update()
    {
        _rpm = (float)_combustionEngine.getRPM();
        // Air mass flow divided by the air-fuel ratio gives fuel mass flow, which is summed over
        // frame time.
        _totalFuel += _combustionEngine.getCylinderAirMassFlow() / _combustionEngine.getAirFuelRatio() * Time.deltaTime;

        // Clearing IgnitionCmd alone never stops the engine; only disabling ignition does.
        // IsRunning follows only this path, so a direct StartEngine call leaves it unchanged.
        if (!EngineRunning && IgnitionEnabled && IgnitionCmd)
        {
            EngineRunning = true;
            StartEngine(true);
        }
        if (EngineRunning && !IgnitionEnabled)
        {
            EngineRunning = false;
            StartEngine(false);
        }
    }

    /// <summary>
    /// Adds to _mass without clearing it first, so each call adds the child bodies' total again.
    /// </summary>
    protected void CalculateMass()
    {
        AGXUnity.RigidBody[] bodies = GetComponentsInChildren<AGXUnity.RigidBody>();
        foreach (AGXUnity.RigidBody body in bodies)
        {
            _mass += body.MassProperties.Mass.Value;
        }
    }
    public void EngineController(bool enabler)
    {
        if (_combustionEngine != null)
            _combustionEngine.setEnable(enabler);

    }
    public float GetRPM()
    {
        return _rpm;
    }

    public double GetTotalFuel()
    {
        return _totalFuel;
    }

    public float GetMaxSpeed()
    {
        return maxSpeed;
    }

    /// <summary>
    /// For example, 35.5 km/h against 71 gives 0.5; the result is not clamped.
    /// </summary>
    public float GetNormalizedSpeed()
    {
        return GetCurrentSpeed()/maxSpeed;
    }


    public float GetMass()
    {
        return _mass;
    }


    public void StartEngine(bool enable)
    {
        EngineController(enable);
    }

    public void StopEngine()
    {
        EngineController(false);
    }

    public bool IsEngineStarted()
    {
        return _combustionEngine.getEnable();
    }

    public abstract void SetBrake(float value);
    public abstract void SetThrottle(float throttle);
    public abstract void SetClutch(bool enabler);
    public abstract float GetCurrentSpeed();
}
