/*
 * Removes the context variable named by the inspector field contextVariable, then finishes.
 */
using HutongGames.PlayMaker;

namespace TellaDor.PlayMaker.Actions
{

    [ActionCategory("JALTALOR ContextService")]
    [Tooltip("Clear the context variable")]
    public class ContextVariableClean : ContextFsmStateAction
    {
        /// <summary>
        /// This is a plain string set in the PlayMaker inspector, so it cannot be bound to an FSM
        /// variable.
        /// </summary>
        public string contextVariable;

        public override void ExecuteContextOperation()
        {
            ContextService.ClearVariable(contextVariable);
            Finish();
        }
    }
}
