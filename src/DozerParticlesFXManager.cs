/*
 * Shared base for dozer effects that picks a source each frame. In simulation mode it polls the
 * subclass's digging check and starts or stops the simulation particles. Otherwise, once telemetry
 * is ready, it reads the digging state from telemetry. Subclasses fill in the empty hooks.
 */
using TellaDor.Services.Telemetry;
using UnityEngine;
using VehicleDynamics.AGX;

public class DozerParticlesFXManager : ParticlesFXManager
{
    
    private void Update()
    {
        if (_initSIM)
        {
            _isDigging = GetIsDigging();
            
            if (_isDigging)
            {
                PlayParticlesSIM();
            }
            else
            {
                StopParticlesSIM();
            }
        }
        else if (_initTelemetry)
        {
            UpdateIsDiggingFromTelemetry();
        }
    }
    
    protected override void UpdateIsDiggingFromTelemetry()
    {
        base.UpdateIsDiggingFromTelemetry();

        // The ripper follows the telemetry digging flag, while the blade follows loaded mass: it
        // starts above 10 and stops at or below 10. If the mass value is unavailable, the blade's
        // particles are left as they are.
        if (this is DozerRipperParticlesFXManager)
        {
            if (_isDigging)
            {
                PlayParticlesPI();
            }
            else
            {
                StopParticlesPI();
            }
        }

        if (this is DozerBladeParticlesFXManager && _telemetryService.TryGetValue(TelemetryId.MassLoaded, out float massLoaded))
        {
            if (massLoaded > 10f)
            {
                PlayParticlesPI();
            }
            else
            {
                StopParticlesPI();
            }
        }
    }
    
    protected virtual void InitVariables()
    {
        
    } 
    protected virtual bool GetIsDigging()
    {
        return false;
    }
    
    protected virtual void PlayParticlesSIM()
    {

    }
    protected virtual void StopParticlesSIM()
    {

    }
    
    protected virtual void PlayParticlesPI()
    {

    }
    protected virtual void StopParticlesPI()
    {

    }
    
    protected virtual void AdjustStonesParticlesShape()
    {

    }

    public override void InitializeByServicePI(ITelemetryService telemetryService)
    {
        base.InitializeByServicePI(telemetryService);

        // Runs right after the base call, whether or not telemetry is ready yet.
        InitVariables();
    }
}
