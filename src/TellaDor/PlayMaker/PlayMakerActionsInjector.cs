/*
 * On Zenject initialization, walks every PlayMaker FSM on an active object, through each state and
 * each action, and injects the container into every action so its [Inject] members are filled. The
 * scan runs once, so FSMs created afterwards are not injected here.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace TellaDor.PlayMaker
{
    public class PlayMakerActionsInjector : IInitializable
    {
        [Inject] private DiContainer _container;

        public void Initialize()
        {
            foreach (PlayMakerFSM fsm in Object.FindObjectsOfType<PlayMakerFSM>())
            {
                foreach (FsmState state in fsm.Fsm.States)
                {
                    foreach (FsmStateAction action in state.Actions)
                    {
                        _container.Inject(action);
                    }
                }
            }
        }
    }
}
