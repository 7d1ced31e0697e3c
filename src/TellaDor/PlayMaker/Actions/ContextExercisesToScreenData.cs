/*
 * Wraps context data in new ScriptableObject screen-data instances for the HUD. One carries the
 * current exercise configuration and the original parameters, the other the current statistics.
 * Each is written into an FsmObject so that later states can pass it on.
 */
using HutongGames.PlayMaker;
using TellaDor.HUD;
using UnityEngine;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("JALTALOR ContextService")]
    [HutongGames.PlayMaker.Tooltip("Convert exercise parameters stored in context to screendata")]
    public class ContextExercisesParamsToScreenData : ContextFsmStateAction
    {
        public FsmObject ScreenDataContainer;

        public override void ExecuteContextOperation()
        {
            var screendata = ScriptableObject.CreateInstance<HUDExerciseConfirmScreenData>();

            screendata.ExerciseConfiguration = ContextService.CurrentExerciseConfiguration;

            screendata.Params = ContextService.OriginalExerciseParameteres;

            ScreenDataContainer.Value = screendata;
            Finish();
        }
    }

    [ActionCategory("JALTALOR ContextService")]
    [HutongGames.PlayMaker.Tooltip("Convert exercise Statistics stored in context to screendata")]
    public class ContextExercisesStatisticsToScreenData : ContextFsmStateAction
    {
        public FsmObject ScreenDataContainer;

        public override void ExecuteContextOperation()
        {
            var screendata = ScriptableObject.CreateInstance<HUDExcerciseStatisticsScreenData>();

            // After ContextExerciseClear or ContextExerciseParamClear has set the context
            // statistics to null, this reads them back, so Stats may be null.
            screendata.Stats = ContextService.CurrentExerciseStatistics;

            ScreenDataContainer.Value = screendata;
            Finish();
        }
    }
}
