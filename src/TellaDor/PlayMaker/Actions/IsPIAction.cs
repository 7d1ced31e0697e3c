/*
 * Sends an FSM event according to whether the injected simulator-mode service reports instructor
 * or simulation mode, then finishes.
 */
using HutongGames.PlayMaker;
using TellaDor.SimulatorModes;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("JALTALOR Configuration")]
    public class IsPIAction : FsmStateAction
    {
        [Inject] private ISimulatorModes mode;

        public FsmEvent IsPIEvent;
        public FsmEvent IsNotPiEvent;

        public override void OnEnter()
        {
            // The two checks are independent: when neither mode is reported no event is sent, and
            // the state still finishes.
            if (mode.IsInstructorMode())
            {
                Fsm.Event(IsPIEvent);
            }
            if (mode.IsSimulationMode())
            {
                Fsm.Event(IsNotPiEvent);
            }
            Finish();
        }
    }
}
