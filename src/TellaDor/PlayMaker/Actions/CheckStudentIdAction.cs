/*
 * Sends one of three FSM events, chosen by the sign of the current student's ID held in the
 * context service, then finishes the state.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("JALTALOR ContextService")]
    [HutongGames.PlayMaker.Tooltip("Check Student ID as Invited")]
    public class CheckStudentIdAction : ContextFsmStateAction    
    {
        public FsmEvent NewStudentEvent;
        public FsmEvent RegisteredStudentEvent;
        public FsmEvent GuestStudentEvent;

        public override void ExecuteContextOperation()
        {
            // int.Parse throws on a null or non-numeric ID; otherwise "0" selects the new-student
            // event, "12" the registered one and "-3" the guest one.
            int studentId = int.Parse(ContextService.CurrentStudent.ID);

            if (studentId == 0)
            {
                Fsm.Event(NewStudentEvent);
            }
            else if (studentId > 0)
            {
                Fsm.Event(RegisteredStudentEvent);
            }
            else
            {
                Fsm.Event(GuestStudentEvent);
            }
            Finish();
        }
    }
}
