/*
 * Builds the smallest engine from a parameters asset and checks that the asset's values reach it.
 * It then drives the ignition through two frames and checks start, stop, RPM, normalized speed and
 * the running fuel total.
 */
using agxDriveTrain;
using UnityEngine;
using Xunit;

public class EngineAndBrakesTests : TestScene
{
    /// <summary>The smallest engine a vehicle would derive from the base: its engine built from the parameters asset.</summary>
    private class TestEngine : CombustionEngineBase
    {
        public CombustionEngine Engine { get { return _combustionEngine; } }
        /// <summary>
        /// Must run after _parameters is set, since it builds the engine from that asset.
        /// </summary>
        public void Build() { _combustionEngine = new CombustionEngine(_parameters.GetParameters()); }
        public override void SetBrake(float value) { }
        public override void SetThrottle(float throttle) { }
        public override void SetClutch(bool enabler) { }
        public override float GetCurrentSpeed() { return 35.5f; }
    }

    [Fact]
    public void IgnitionStartsAndStopsTheEngineAndFuelAddsUp()
    {
        var parameters = ScriptableObject.CreateInstance<CombustionParametersScriptableObject>();
        Set(parameters, "maxTorque", 1500.0);
        Set(parameters, "idleRPM", 650.0);
        var engine = new GameObject("Engine").AddComponent<TestEngine>();
        // Set writes the private field by name, so the asset is in place before Build reads it.
        Set(engine, "_parameters", parameters);
        engine.Build();
        Assert.Equal(1500, engine.Engine.Parameters.maxTorque);
        Assert.Equal(650, engine.Engine.Parameters.idleRPM);
        Assert.Equal(0, engine.Engine.Parameters.maxPower); // the asset's unset values override the preset

        AGXUnity.Simulation.Instance.Native.setTimeStep(0.5);
        engine.Engine.CylinderAirMassFlow = 2;
        engine.Engine.AirFuelRatio = 4;
        engine.Engine.RPM = 1500;
        engine.IgnitionEnabled = true;
        engine.IgnitionCmd = true;
        Host.Frame(0.1f); // a frame of 0.1 s: the fuel of 0.1 s, whatever the physics step
        Assert.True(engine.IsEngineStarted());
        Assert.True(engine.IsRunning);
        // Air flow 2 over air-fuel ratio 4 is 0.5 of fuel a second, and over the 0.1 s frame that
        // is the expected 0.05.
        Assert.Equal(0.05, engine.GetTotalFuel(), 6);
        Assert.Equal(1500, engine.GetRPM());
        Assert.Equal(0.5f, engine.GetNormalizedSpeed(), 5);

        engine.IgnitionEnabled = false;
        Host.Step();
        Assert.False(engine.IsEngineStarted());
        // Fuel still counts on the frame the ignition goes off: 0.01 more, which at 0.5 a second
        // is a 0.02 s step.
        Assert.Equal(0.06, engine.GetTotalFuel(), 6);
    }
}
