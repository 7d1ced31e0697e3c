/*
 * Sends IsReplayEvent in replay mode and IsNotReplayEvent otherwise, so exactly one event is sent
 * before the state finishes.
 */
using HutongGames.PlayMaker;
using TellaDor.SimulatorModes;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("JALTALOR Configuration")]
    public class IsReplayAction : FsmStateAction
    {
        [Inject] private ISimulatorModes simMode;

        public FsmEvent IsReplayEvent;
        public FsmEvent IsNotReplayEvent;

        public override void OnEnter()
        {
            if (simMode.IsReplayMode())
            {
                Fsm.Event(IsReplayEvent);
            }
            else
            {
                Fsm.Event(IsNotReplayEvent);
            }
            Finish();
        }
    }
}
