/*
 * Stores combustion engine settings as an asset and converts them into AGX drivetrain parameters.
 * GetParameters builds the result from a preset and overwrites displacement, torque, power, their
 * RPMs, idle RPM and crankshaft inertia with the serialized values. Preset fields not listed there
 * keep the preset's values.
 */
using UnityEngine;
using agxDriveTrain;


[CreateAssetMenu(fileName = "Combustion Engine Parameters", menuName = "ScriptableObject/CombustionParametersScriptableObject", order = 1)]
public class CombustionParametersScriptableObject : ScriptableObject
{
    [SerializeField]
    private double displacementeValue;

    [SerializeField]
    private double maxTorque;

    [SerializeField]
    private double maxTorqueRPM;

    [SerializeField]
    private double maxPower;

    [SerializeField]
    private double maxPowerRPM;

    [SerializeField]
    private double idleRPM;

    [SerializeField]
    private double crankShaftIntertia;

    public CombustionEngineParameters GetParameters()
    {
        // Starting from the preset supplies every field of the native parameters that is not
        // overwritten below.
        CombustionEngineParameters combustionEngineParameters = CombustionEngineParameters.CarterpillarBullDozer();

        combustionEngineParameters.displacementVolume = displacementeValue;
        combustionEngineParameters.maxTorque = maxTorque;
        combustionEngineParameters.maxTorqueRPM = maxTorqueRPM;
        combustionEngineParameters.maxPowerRPM = maxPowerRPM;
        combustionEngineParameters.maxPower = maxPower;
        combustionEngineParameters.idleRPM = idleRPM;
        combustionEngineParameters.crankShaftInertia = crankShaftIntertia;

        return combustionEngineParameters;
    }

}
