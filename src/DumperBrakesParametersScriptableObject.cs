/*
 * A data asset of brake tuning values with defaults, created from the Unity asset menu. Its plain
 * public fields hold temperature thresholds, heating and cooling coefficients, RPM limits and
 * multipliers, and the class itself has no behaviour.
 */
using agx;
using agxDriveTrain;
using agxPowerLine;
using agxPowerLine.Motors;
using agxSDK;
using System.Security.Cryptography;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;
using UnityEngine.UI;




[CreateAssetMenu(fileName = "Dumper Brakes Parameters", menuName = "ScriptableObject/TruckBrakesParametersScriptableObject", order = 1)]
public class DumperBrakesParametersScriptableObject : ScriptableObject
{
    public float brakeEngineForce = 0.2f;
    public float brakeHeatingCoefficient = 1f;
    public float brakeRedZonerMultiplier = 2f;
    public float brakeCoolingCoefficient = 1f;
    public float brakeRetarderModifier = 0.5f;
    public float coolingRPMReference = 2500;
    public float minRPMForARC = 2200f;
    public float maxDifRPMForARC = 400f;
    public float atmosphereTemperature = 20;
    public float minSlopeToHeatinBrakes = 3;
    public float loadMultiplier = 1;
    public float inclinationMultiplier = 1;
    public float tempBaja = 90;
    public float tempNormal = 115;
    public float tempCritical = 124;
    public float tempSuperCritical = 150;
    public float minSpeedToApplyBrakes = 1;
}
