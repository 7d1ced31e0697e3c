/*
 * Drives excavator bucket effects from two sources. In simulation mode, each frame toggles smoke
 * and ambient particles from the excavator's digging flag. Detector count events also start smoke
 * and ambient on first contact, or front spill particles when the count falls. Once telemetry is
 * ready, the loading particles follow the IsExcavatorDigging value, and both paths can run in the
 * same frame. OnDestroy drops the detector subscription.
 */
using TellaDor.Services.Telemetry;
using UnityEngine;
using VehicleDynamics.AGX;

public class ExcavatorShovelFXParticlesManager : ParticlesFXManager
{
    [SerializeField]
    private ParticleSystem fxPaticlesShovelFront;
    
    [SerializeField]
    private ParticleSystem fxPaticlesShovelStonesSmoke;
    
    [SerializeField]
    private ParticleSystem fxPaticlesShovelStonesLoading;
    
    [SerializeField]
    private ParticleSystem fxPaticlesShovelAmbiental;
    
    [SerializeField]
    private AGXParticlesDetector particlesDetector;
    
    [SerializeField]
    private ExcavatorController excavatorController;
    
    private  float lastParticlesContained = 0f;

    public override void InitializeByServiceSIM()
    {
        if (particlesDetector)
        {
            // The subscription happens before the controller check. A missing controller therefore
            // still leaves the handler attached, but with _initSIM false it ignores every event.
            particlesDetector.OnMassVariation += OnMassVariation;
        }
        else
        {
            Debug.LogError("ExcavatorShovelFXParticlesManager: ParticlesDetector not found");
            return;
        }

        if (!excavatorController)
        {
            Debug.LogError("ExcavatorShovelFXParticlesManager: ExcavatorController not found");
            return;
        }

        _initSIM = true;
    }

    private void Update()
    {
        if (_initSIM)
        {
            if (excavatorController.IsExcavatorDigging)
            {
                GettingLoad();
            }
            else
            {
                StopGettingLoad();
            }
           
        }

        if (!_initTelemetry)
        {
            return;
        }
        
        UpdateIsDiggingFromTelemetry();
    }
    
    protected override void UpdateIsDiggingFromTelemetry()
    {
        base.UpdateIsDiggingFromTelemetry();

        if (_isDigging)
        {
            PlayLoadingParticlesPI();
        }
        else
        {
            StopLoadingParticlesPI();
        }
    }
    
    private void OnMassVariation(float numOfParticlesInShovel)
    {
        if (_initSIM)
        {
            // The branch depends on the previous count, not the new one. For example, 0 to 5
            // counts as first contact, 5 to 3 as a loss, and 3 to 3 does nothing. 3 to 0 is a
            // loss, after which the next event is treated as first contact again.
            if (lastParticlesContained == 0)
            {
                FirstContact();
            }
            else if (numOfParticlesInShovel < lastParticlesContained)
            {
                LossingLoad();
            }

            // Stored after the branch so the next event is compared against this one.
            lastParticlesContained = numOfParticlesInShovel;
        }
    }
    
    protected override void SetIsDiggingFromTelemetry()
    {
        _isDigging = GetIsDiggingFromTelemetry(TelemetryId.IsExcavatorDigging);
    }
    
    private void GettingLoad()
    {
        if (fxPaticlesShovelStonesSmoke && !fxPaticlesShovelStonesSmoke.isEmitting)
        {
            fxPaticlesShovelStonesSmoke.Play();
        }
        
        if (fxPaticlesShovelAmbiental && !fxPaticlesShovelAmbiental.isEmitting)
        {
            fxPaticlesShovelAmbiental.Play();
        }
    }
    
    /// <summary>
    /// Frames without digging stop smoke and ambient, including the ones started by FirstContact.
    /// </summary>
    private void StopGettingLoad()
    {
        if (fxPaticlesShovelStonesSmoke && fxPaticlesShovelStonesSmoke.isEmitting)
        {
            fxPaticlesShovelStonesSmoke.Stop();
        }
        
        if (fxPaticlesShovelAmbiental && fxPaticlesShovelAmbiental.isEmitting)
        {
            fxPaticlesShovelAmbiental.Stop();
        }
    }
    
    private void PlayLoadingParticlesPI()
    {
        // The isEmitting check keeps Play from restarting a system that is already emitting.
        if (fxPaticlesShovelStonesLoading && !fxPaticlesShovelStonesLoading.isEmitting)
        {
            fxPaticlesShovelStonesLoading.Play();
        }
    }
    
    private void StopLoadingParticlesPI()
    {
        if (fxPaticlesShovelStonesLoading && fxPaticlesShovelStonesLoading.isEmitting)
        {
            fxPaticlesShovelStonesLoading.Stop();
        }
    }
    
    private void LossingLoad()
    {
        if (fxPaticlesShovelFront && !fxPaticlesShovelFront.isEmitting)
        {
            fxPaticlesShovelFront.Play();
        }
    }
    
    private void FirstContact()
    {
        if (fxPaticlesShovelStonesSmoke && !fxPaticlesShovelStonesSmoke.isEmitting)
        {
            fxPaticlesShovelStonesSmoke.Play();
        }
        
        if (fxPaticlesShovelAmbiental && !fxPaticlesShovelAmbiental.isEmitting)
        {
            fxPaticlesShovelAmbiental.Play();
        }
    }

    private void OnDestroy()
    {
        if (particlesDetector)
        {
            particlesDetector.OnMassVariation -= OnMassVariation;
        }
    }
}
