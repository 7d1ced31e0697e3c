/*
 * Lets services subscribe for scene initialization and finalization, report readiness and load
 * completion, and end the exercise.
 */
using System;

namespace TellaDor.Services
{
    public interface IOrchestrator
    {
        bool OrchestratorReady { get; }
        event Action OnLoadComplete;

        void SubscribeInitializeInScene(IInitializeInScene service);
        void SubscribeFinalizeInScene(IFinalizeInScene service);
        void InvokeEndExercise();
    }
}
