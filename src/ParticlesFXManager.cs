/*
 * Base for particle effect managers with two start modes. InitializeByServiceSIM only marks
 * simulation mode. InitializeByServicePI waits for the telemetry service and keeps the component
 * only if telemetry info exists. After that, subclasses set _isDigging through
 * SetIsDiggingFromTelemetry.
 */
using TellaDor.Services;
using TellaDor.Services.Telemetry;
using UnityEngine;

public class ParticlesFXManager : MonoBehaviour
{
    protected ITelemetryService _telemetryService;

    protected bool _initTelemetry;
    protected bool _initSIM;
    public bool _isDigging;
    
    public virtual void InitializeByServiceSIM()
    {
        _initSIM = true;
    }
    
    public virtual void InitializeByServicePI(ITelemetryService telemetryService)
    {
        _telemetryService = telemetryService;

        // If the service is not ready, the handler subscribes once and unsubscribes itself when
        // the ready event arrives.
        if (_telemetryService.IsServiceReady)
        {
            CheckTelemetry();
            return;
        }
        
        _telemetryService.OnServiceReady += OnServiceReady;
    }

    private void OnServiceReady(IService service)
    {
        _telemetryService.OnServiceReady -= OnServiceReady;
        CheckTelemetry();
    }

    private void CheckTelemetry()
    {
        if (!_telemetryService.ExistsTelemetryInfo())
        {
            // Without telemetry info, this component removes itself, so no telemetry updates ever
            // run.
            Destroy(this);
            return;
        }
            
        _initTelemetry = true;
    }

    protected virtual void UpdateIsDiggingFromTelemetry()
    {
        if (!_initTelemetry)
        {
            return;
        }
        
        SetIsDiggingFromTelemetry();
    }

    protected virtual void SetIsDiggingFromTelemetry()
    {
        
    }

    protected bool GetIsDiggingFromTelemetry(TelemetryId telemetryId)
    {
        // A missing value reads as false, and any nonzero value, such as 1 or -0.5, reads as true.
        return _telemetryService.TryGetValue(telemetryId, out float value) && FloatToBool(value);
    }
    
    private bool FloatToBool(float value)
    {
        return value != 0;
    }
}
