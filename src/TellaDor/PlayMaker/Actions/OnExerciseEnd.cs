/*
 * Checks the injected orchestrator from OnEnter and then on every frame until it is ready. It then
 * asks the orchestrator to end the exercise once and finishes the state.
 */
using HutongGames.PlayMaker;
using TellaDor.Services;
using UnityEngine;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    /// <summary>
    /// Ends the current exercise when the orchestrator is ready.
    /// </summary>
    [ActionCategory("Statistics")]
    [HutongGames.PlayMaker.Tooltip("Set true FsmBool when a Collision occurs")]
    public class OnExerciseEnd : FsmStateAction
    {
        IOrchestrator orchestrator;

        /// <summary>
        /// Zenject calls this method to supply the orchestrator; until that happens the field is
        /// null.
        /// </summary>
        [Inject]
        public void PostInject(IOrchestrator orchestrator)
        {
            this.orchestrator = orchestrator;
        }

        public override void OnEnter()
        {
            if (orchestrator.IsNotNull() && orchestrator.OrchestratorReady)
            {
                orchestrator.InvokeEndExercise();
                Finish();
            }
        }

        /// <summary>
        /// Repeats the readiness check on each frame; the Finish call in OnEnter stops further
        /// updates.
        /// </summary>
        public override void OnUpdate()
        {
            OnEnter();
        }
    }
}
