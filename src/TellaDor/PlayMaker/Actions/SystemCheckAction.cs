/*
 * Runs a system check through SystemCheckWS on entry and reacts to its return code. A code of zero
 * or below logs success, and a code of 1 logs an error but still finishes. A code above 1 stores a
 * popup description in an FSM object variable and sends the error event without finishing. The
 * configuration arrives through PostInject and the error resolver through field injection, and
 * both are handed to the check.
 */
using HutongGames.PlayMaker;

using TellaDor.Configuration;
using TellaDor.Exceptions;
using TellaDor.HUD;

using UnityEngine;
using Zenject;



namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("JALTALOR SystemCheck")]
    public class SystemCheckAction : FsmStateAction
    {
        /// <summary>
        /// The full type name is used as a prefix on every log line from this action.
        /// </summary>
        readonly string logTag = typeof(SystemCheckAction).ToString();

        private IConfiguration configuration;

        [Inject] private ErrorResolver errorresolver;

        [UIHint(UIHint.Variable)]
        public FsmEvent eventError;

        [HutongGames.PlayMaker.Tooltip("Variable with the result to view in the popup")]
        public FsmObject storeInteropResultsIn;


        [Inject]
        public void PostInject(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            ExecuteSystemCheckOperation();
        }

        private void ExecuteSystemCheckOperation()
        {
            float timestart = Time.time;
            Debug.Log(logTag + " >>>>>>>>>Starts systemCheck<<<<<<<<<");

            SystemCheckWS systemcheck = new SystemCheckWS(this.configuration, this.errorresolver);
            // The result is returned directly, so the check has completed before OnEnter returns.
            WSResult stateaction = systemcheck.SynchronousExecution();
            if (stateaction.GetReturnCode() > 0)
            {
                Debug.LogError(string.Format("{0} SystemCheck.result: {1} , SystemCheck.message {2} ERROR de systemCheck", logTag, stateaction.GetReturnCode(), stateaction.GetErrorMessage()));
                // Only codes above 1 stop the flow; a code of exactly 1 falls through to the
                // closing log and Finish.
                if (stateaction.GetReturnCode() > 1)
                {
                    Debug.LogError(logTag + " SystemCheck: Wrong installation");
                    var data = ScriptableObject.CreateInstance<PopUpData>();
                    // For the result message "Disk" and code 3, the title becomes "ERROR: Disk.3"
                    // and the message stays "Disk".
                    data.title = "ERROR: " + stateaction.GetResultMessage() + "." + stateaction.GetReturnCode();
                    data.message = stateaction.GetResultMessage();

                    // The target is looked up by the name of storeInteropResultsIn, so that name
                    // must match an existing object variable on this FSM.
                    Fsm.Variables.GetFsmObject(storeInteropResultsIn.Name).Value = data;
                    if (eventError.IsNotNull())
                    {
                        Fsm.Event(eventError);
                    }
                    // Returns without calling Finish, which leaves the transition to the error
                    // event; if eventError is not set, the state stays active.
                    return;
                }
            }
            else
            {
                Debug.Log(logTag + " Operation ValidateAction successfull");
            }
            Debug.Log(string.Format("{0} >>>>>>>>>Ends systemCheck (the process took {1} seconds", logTag, (Time.time - timestart)));

            Finish();
        }

    }
}
