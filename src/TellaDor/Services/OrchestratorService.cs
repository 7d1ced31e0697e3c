/*
 * Runs scene setup and teardown in a fixed order. Initialize, called by Zenject, runs the
 * subscribed initializers in subscription order, then each ISceneService the container resolves
 * with the current exercise configuration, and only then sets OrchestratorReady and raises
 * OnLoadComplete. InvokeEndExercise calls every scene service's end step, then their finalize
 * step, then the subscribed finalizers.
 */
using System;
using System.Collections.Generic;
using Zenject;

namespace TellaDor.Services
{
    /// <summary>Runs the exercise in the scene: starts and ends the subscribed parts and the bound scene services with it.</summary>
    public class OrchestratorService : IOrchestrator, IInitializable
    {
        [Inject] private DiContainer _container;
        [Inject] private IContextService _context;

        private readonly List<IInitializeInScene> _initializers = new List<IInitializeInScene>();
        private readonly List<IFinalizeInScene> _finalizers = new List<IFinalizeInScene>();

        public bool OrchestratorReady { get; private set; }
        public event Action OnLoadComplete;

        public void SubscribeInitializeInScene(IInitializeInScene service)
        {
            // Duplicates are kept, so a service subscribed twice is called twice.
            _initializers.Add(service);
        }

        public void SubscribeFinalizeInScene(IFinalizeInScene service)
        {
            _finalizers.Add(service);
        }

        public void Initialize()
        {
            // The snapshot lets a service subscribe others while the loop runs without breaking
            // it; those late entries are not run in this pass.
            foreach (IInitializeInScene service in _initializers.ToArray())
            {
                service.InitializeInScene();
            }
            foreach (ISceneService service in _container.ResolveAll<ISceneService>())
            {
                service.InitializeInScene(_context.CurrentExerciseConfiguration);
            }
            // Reached only if no call above throws.
            OrchestratorReady = true;
            OnLoadComplete?.Invoke();
        }

        public void InvokeEndExercise()
        {
            List<ISceneService> sceneServices = _container.ResolveAll<ISceneService>();
            foreach (ISceneService service in sceneServices)
            {
                service.OnExerciseEndInScene();
            }
            foreach (ISceneService service in sceneServices)
            {
                service.FinalizeInScene();
            }
            foreach (IFinalizeInScene service in _finalizers.ToArray())
            {
                service.FinalizeInScene();
            }
        }
    }
}
