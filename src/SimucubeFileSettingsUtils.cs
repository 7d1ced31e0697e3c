/*
 * Loads wheel device settings from a JSON file into a JALTALOR_VPWheelDeviceInput. The nested
 * serializable class mirrors the input's tunable fields. LoadFromJSON makes sure the file's
 * directory exists, reads and parses the text, then copies every field across one by one.
 */
using System.IO;
using UnityEngine;
using VehiclePhysics;

public static class SimucubeFileSettingsUtils
{
    /// <summary>
    /// JsonUtility fills only the public fields of a class marked Serializable, matched by exact
    /// name; keys absent from the file leave a field at its default of 0 or false.
    /// </summary>
    [System.Serializable]
    public class SimucubeFileSettings
    {
        /// <summary>
        /// Field names must match both the JSON keys and the members on the wheel input, since
        /// LoadFromJSON copies them name for name.
        /// </summary>
        public float configuredWheelRange;
        public float logicalTireWidth;
        public float forceIntensity;
        public float weightIntensity;
        public float nonLinearBias;
        public float reverseMultiplier;
        public float frictionIntensity;
        public float damperEffect;
        public float frictionEffect;
        public float frictionMaxSpeed;
        public bool enableRumble;
        public float rumbleIdleIntensity;
        public float rumbleMinIntensity;
        public float rumbleMaxIntensity;
        public float rumbleMinFrequency;
        public float rumbleMaxFrequency;
        public float rumbleMaxVehicleSpeed;
        public float rumbleSuspensionGain;
        public float rumbleSuspensionCutSpeed;
        public float rumbleSuspensionMaxSpeed;
        public bool stallRumbleEffect;
        public float stallMaxIntensity;
        public float stallIntensityRpmRatio;
        public float stallFrequencyRpmRatio;
        public bool enableTestEffects;
        public bool enableForce;
        /// <summary>
        /// The int fields below come in Summand and Factor pairs, and each is copied as is, with no
        /// range check.
        /// </summary>
        public int force;
        public bool enableSpring;
        public int springSlopeSummand;
        public int springSlopeFactor;
        public int springSaturationSummand;
        public int springSaturationFactor;
        public bool enableDamper;
        public int damperCoefficientSummand;
        public int damperCoefficientFactor;
        public bool enableFriction;
        public int frictionCoefficientSummand;
        public int frictionCoefficientFactor;
        public bool enableInertia;
        public int inertiaCoefficientSummand;
        public int inertiaCoefficientFactor;
        public bool enableSine;
        public int sineMagnitudeSummand;
        public int sineMagnitudeFactor;
        public float sineFrequencySummand;
        public float sineFrequencyFactor;
    }

    /// <summary>
    /// Adding a setting means adding a field to SimucubeFileSettings and a matching copy line here;
    /// a JSON key with no field is ignored, and a field with no copy line never reaches the input.
    /// </summary>
    public static void LoadFromJSON(string fileName, JALTALOR_VPWheelDeviceInput vpWheelDeviceInput)
    {
        // Only the directory is created; File.ReadAllText still throws FileNotFoundException when
        // the file itself is missing, and that exception reaches the caller.
        WriteTempFileUtils.CreateDirectory(WriteTempFileUtils.ExtractDirectory(fileName));
        string json = File.ReadAllText(fileName);
        // Malformed JSON makes FromJson throw an ArgumentException before anything is copied, so
        // the wheel input keeps its previous values.
        var loadedSettings = JsonUtility.FromJson<SimucubeFileSettings>(json);

        // Values are copied without clamping or validation, so whatever the file holds reaches the
        // wheel input directly.
        vpWheelDeviceInput.configuredWheelRange = loadedSettings.configuredWheelRange;
        vpWheelDeviceInput.logicalTireWidth = loadedSettings.logicalTireWidth;
        vpWheelDeviceInput.forceIntensity = loadedSettings.forceIntensity;
        vpWheelDeviceInput.weightIntensity = loadedSettings.weightIntensity;
        vpWheelDeviceInput.nonLinearBias = loadedSettings.nonLinearBias;
        vpWheelDeviceInput.reverseMultiplier = loadedSettings.reverseMultiplier;
        vpWheelDeviceInput.frictionIntensity = loadedSettings.frictionIntensity;
        vpWheelDeviceInput.damperEffect = loadedSettings.damperEffect;
        vpWheelDeviceInput.frictionEffect = loadedSettings.frictionEffect;
        vpWheelDeviceInput.frictionMaxSpeed = loadedSettings.frictionMaxSpeed;
        // Because every field is assigned, a file that omits a key resets that setting to 0 or
        // false instead of keeping the input's current value.
        vpWheelDeviceInput.enableRumble = loadedSettings.enableRumble;
        vpWheelDeviceInput.rumbleIdleIntensity = loadedSettings.rumbleIdleIntensity;
        vpWheelDeviceInput.rumbleMinIntensity = loadedSettings.rumbleMinIntensity;
        vpWheelDeviceInput.rumbleMaxIntensity = loadedSettings.rumbleMaxIntensity;
        vpWheelDeviceInput.rumbleMinFrequency = loadedSettings.rumbleMinFrequency;
        vpWheelDeviceInput.rumbleMaxFrequency = loadedSettings.rumbleMaxFrequency;
        vpWheelDeviceInput.rumbleMaxVehicleSpeed = loadedSettings.rumbleMaxVehicleSpeed;
        vpWheelDeviceInput.rumbleSuspensionGain = loadedSettings.rumbleSuspensionGain;
        vpWheelDeviceInput.rumbleSuspensionCutSpeed = loadedSettings.rumbleSuspensionCutSpeed;
        vpWheelDeviceInput.rumbleSuspensionMaxSpeed = loadedSettings.rumbleSuspensionMaxSpeed;
        vpWheelDeviceInput.stallRumbleEffect = loadedSettings.stallRumbleEffect;
        vpWheelDeviceInput.stallMaxIntensity = loadedSettings.stallMaxIntensity;
        vpWheelDeviceInput.stallIntensityRpmRatio = loadedSettings.stallIntensityRpmRatio;
        vpWheelDeviceInput.stallFrequencyRpmRatio = loadedSettings.stallFrequencyRpmRatio;
        // The test-effect switches and their Summand/Factor pairs follow, copied in the same order
        // as they are declared.
        vpWheelDeviceInput.enableTestEffects = loadedSettings.enableTestEffects;
        vpWheelDeviceInput.enableForce = loadedSettings.enableForce;
        vpWheelDeviceInput.force = loadedSettings.force;
        vpWheelDeviceInput.enableSpring = loadedSettings.enableSpring;
        vpWheelDeviceInput.springSlopeSummand = loadedSettings.springSlopeSummand;
        vpWheelDeviceInput.springSlopeFactor = loadedSettings.springSlopeFactor;
        vpWheelDeviceInput.springSaturationSummand = loadedSettings.springSaturationSummand;
        vpWheelDeviceInput.springSaturationFactor = loadedSettings.springSaturationFactor;
        vpWheelDeviceInput.enableDamper = loadedSettings.enableDamper;
        vpWheelDeviceInput.damperCoefficientSummand = loadedSettings.damperCoefficientSummand;
        vpWheelDeviceInput.damperCoefficientFactor = loadedSettings.damperCoefficientFactor;
        vpWheelDeviceInput.enableFriction = loadedSettings.enableFriction;
        vpWheelDeviceInput.frictionCoefficientSummand = loadedSettings.frictionCoefficientSummand;
        vpWheelDeviceInput.frictionCoefficientFactor = loadedSettings.frictionCoefficientFactor;
        vpWheelDeviceInput.enableInertia = loadedSettings.enableInertia;
        vpWheelDeviceInput.inertiaCoefficientSummand = loadedSettings.inertiaCoefficientSummand;
        vpWheelDeviceInput.inertiaCoefficientFactor = loadedSettings.inertiaCoefficientFactor;
        vpWheelDeviceInput.enableSine = loadedSettings.enableSine;
        vpWheelDeviceInput.sineMagnitudeSummand = loadedSettings.sineMagnitudeSummand;
        vpWheelDeviceInput.sineMagnitudeFactor = loadedSettings.sineMagnitudeFactor;
        vpWheelDeviceInput.sineFrequencySummand = loadedSettings.sineFrequencySummand;
        vpWheelDeviceInput.sineFrequencyFactor = loadedSettings.sineFrequencyFactor;
    }
}
