/*
 * Stands in for an infraction service that records nothing. Initialization reports ready at once,
 * every count is 0, subscriptions are ignored and infraction display always reads as on. Callers
 * can use it wherever an IInfractionService is required without any scoring or events taking
 * place.
 */
using System;

namespace TellaDor.Services.Infraction
{
    /// <summary>
    /// DummyInfractionService is an infraction service that does nothing.
    /// </summary>
    public partial class DummyInfractionService : IInfractionService
    {
        public string ServiceName { get; }
        public bool IsServiceReady { get; private set; }
        
        public int SecurityCurrentPoints { get ; }
        public int EfficiencyCurrentPoints { get; }

        public event ServiceReady OnServiceReady;
        public event ServiceInitializationFailed OnServiceFailed;
        
        /// <summary>
        /// Sets IsServiceReady before raising OnServiceReady, so a handler that checks the flag
        /// already sees true. The configuration argument is not read.
        /// </summary>
        public void InitializeInScene(IExerciseConfiguration exerciseConfiguration)
        {
            IsServiceReady = true;
            OnServiceReady?.Invoke(this);
        }

        public void FinalizeInScene()
        {
           
        }

        public void OnExerciseEndInScene()
        {
            IsServiceReady = false;
        }
        
        public int Count(Category category)
        {
            return 0;
        }

        public void SubscribeAnyInfraction(Action<InfractionEventData> callback)
        {
           
        }

        public void UnSubscribeAnyInfraction(Action<InfractionEventData> callback)
        {
            
        }

        public int Count(InfractionId id)
        {
            return 0;
        }

        public void SetDisplayInfractions(bool display)
        {
        }

        public bool GetDisplayInfractions()
        {
            return true;
        }
    }
}
