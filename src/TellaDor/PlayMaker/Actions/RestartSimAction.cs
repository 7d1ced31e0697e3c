/*
 * Restarts the application through AppQuit.RestartApp, passing it the injected coroutine service,
 * and finishes the state.
 */
using HutongGames.PlayMaker;
using TellaDor.Services;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    /// <summary>
    /// Restart the simulation
    /// </summary>
    [ActionCategory("Restart")]
    [Tooltip("Restart Simulation")]
    public class RestartSimAction : FsmStateAction
    {
        [Inject] ICoroutineService coroutineService;
        
        public override void OnEnter()
        {
            base.OnEnter();
            AppQuit.RestartApp(coroutineService);
            Finish();
        }
    }
}
