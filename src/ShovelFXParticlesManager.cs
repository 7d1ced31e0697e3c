/*
 * Drives wheel loader bucket effects. InitializeByServiceSIM needs an IWheelLoaderAGX on the
 * dynamics object and a particles detector. After that, each detector count event plays front
 * spill particles when the count falls, or smoke and ambient particles otherwise. Once telemetry
 * is ready, each frame starts or stops the loading particles from the IsShovelDigging value.
 * OnDestroy removes the detector subscription.
 */
using TellaDor.Services.Telemetry;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.AGX;

public class ShovelFXParticlesManager : ParticlesFXManager
{
    [SerializeField]
    private GameObject dynamicsController;
    
    [SerializeField]
    private ParticleSystem fxPaticlesShovelFront;
    
    [SerializeField]
    private ParticleSystem fxPaticlesShovelStones;
    
    [SerializeField]
    private ParticleSystem fxPaticlesShovelStonesLoading;
    
    [SerializeField]
    private ParticleSystem fxPaticlesShovelStonesSmoke;
    
    [SerializeField]
    private ParticleSystem fxPaticlesShovelAmbiental;
    
    [SerializeField]
    private AGXParticlesDetector particlesDetector;
    
    private IWheelLoaderAGX wheelLoaderController;
    
    private  float lastParticlesContained = 0f;

    public override void InitializeByServiceSIM()
    {
        // The loader is checked first. If that lookup comes back null, the method returns before
        // subscribing, so no count events are handled.
        wheelLoaderController = dynamicsController.GetComponent<IWheelLoaderAGX>();

        if (ObjectUtil.IsNull(wheelLoaderController))
        {
            Debug.LogError("ShovelFXParticlesManager: WheelLoaderController not found");
            return;
        }

        if (particlesDetector)
        {
            particlesDetector.OnMassVariation += OnMassVariation;
        }
        else
        {
            Debug.LogError("ShovelFXParticlesManager: ParticlesDetector not found");
            return;
        }

        _initSIM = true;
    }

    /// <summary>
    /// Simulation effects come only from detector events, so this per-frame method serves just the
    /// telemetry path.
    /// </summary>
    private void Update()
    {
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
            // A strict drop counts as losing load and anything else as gaining. For example, 0 to
            // 4 gains, 4 to 2 loses, and 2 to 2 gains again.
            if (numOfParticlesInShovel < lastParticlesContained)
            {
                LossingLoad();
            }
            else
            {
                GettingLoad();
            }

            // Stored after the comparison so the next event is judged against it.
            lastParticlesContained = numOfParticlesInShovel;
        }
    }
    
    protected override void SetIsDiggingFromTelemetry()
    {
        _isDigging = GetIsDiggingFromTelemetry(TelemetryId.IsShovelDigging);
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
    
    private void LossingLoad()
    {
        if (fxPaticlesShovelFront && !fxPaticlesShovelFront.isEmitting)
        {
            fxPaticlesShovelFront.Play();
        }
    }
    
    private void PlayLoadingParticlesPI()
    {
        // The isEmitting check keeps Play from restarting a system that is already emitting on
        // each frame that digging stays true.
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

    private void OnDestroy()
    {
        if (particlesDetector)
        {
            particlesDetector.OnMassVariation -= OnMassVariation;
        }
    }
}
