using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace TellaDor.PlayMaker
{
    /// <summary>Hands every action of the scene's FSMs to the container, before the FSMs enter their first state.</summary>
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
