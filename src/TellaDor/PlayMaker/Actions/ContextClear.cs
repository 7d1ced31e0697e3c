/*
 * Empties every entry the context service holds when the state is entered, then finishes at once.
 */
using HutongGames.PlayMaker;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("JALTALOR ContextService")]
    [Tooltip("Clear all data from context")]
    public class ContextClear : ContextFsmStateAction
    {
        public override void ExecuteContextOperation()
        {
            ContextService.Clear();

            Finish();
        }
    }
}
