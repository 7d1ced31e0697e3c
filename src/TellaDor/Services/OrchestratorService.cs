using System;
using System.Collections.Generic;
using Zenject;

namespace TellaDor.Services
{
    /// <summary>Runs the exercise in the scene: starts the subscribed parts once it is loaded, and ends them.</summary>
    public class OrchestratorService : IOrchestrator, IInitializable
    {
        private readonly List<IInitializeInScene> _initializers = new List<IInitializeInScene>();
        private readonly List<IFinalizeInScene> _finalizers = new List<IFinalizeInScene>();

        public bool OrchestratorReady { get; private set; }
        public event Action OnLoadComplete;

        public void SubscribeInitializeInScene(IInitializeInScene service)
        {
            _initializers.Add(service);
        }

        public void SubscribeFinalizeInScene(IFinalizeInScene service)
        {
            _finalizers.Add(service);
        }

        public void Initialize()
        {
            foreach (IInitializeInScene service in _initializers.ToArray())
            {
                service.InitializeInScene();
            }
            OrchestratorReady = true;
            OnLoadComplete?.Invoke();
        }

        public void InvokeEndExercise()
        {
            foreach (IFinalizeInScene service in _finalizers.ToArray())
            {
                service.FinalizeInScene();
            }
        }
    }
}
