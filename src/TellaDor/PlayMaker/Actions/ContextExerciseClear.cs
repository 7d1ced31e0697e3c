/*
 * Two context-clearing actions. ContextExerciseClear resets the training manager and drops the
 * exercise statistics, infractions and points, plus four exercise variables.
 * ContextExerciseParamClear removes only the statistics and the session ID. Both finish in the
 * same frame, so the following states see the trimmed context.
 */
using HutongGames.PlayMaker;
using TellaDor.Services.TrainingManager;
using Zenject;

namespace TellaDor.PlayMaker.Actions
{
    [ActionCategory("JALTALOR ContextService")]
    [Tooltip("Clear exercise stored in context")]
    public class ContextExerciseClear : ContextFsmStateAction
    {
        [Inject] private ITrainingManagerGlobalService tmService;
       
        public override void ExecuteContextOperation()
        {
            tmService.Clear();
            ContextService.CurrentExerciseStatistics?.Clear();
            ContextService.CurrentExerciseStatistics = null;
            if (ContextService.ExerciseInfractions != null)
            {
                ContextService.ExerciseInfractions = null;
            }
            ContextService.ExercisePoints = null;

            ContextService.ClearVariable("ExerciseID");
            ContextService.ClearVariable("SessionID");
            ContextService.ClearVariable("ExerciseType");
            ContextService.ClearVariable("TMVersion");

            Finish();
        }
    }

    [ActionCategory("JALTALOR ContextService")]
    [Tooltip("Clear exercise params from context")]
    public class ContextExerciseParamClear : ContextFsmStateAction
    {

        /// <summary>
        /// Unlike ContextExerciseClear, this leaves the training manager, infractions, points,
        /// ExerciseID, ExerciseType and TMVersion in place.
        /// </summary>
        public override void ExecuteContextOperation()
        {
            ContextService.CurrentExerciseStatistics?.Clear();
            ContextService.CurrentExerciseStatistics = null;
            ContextService.ClearVariable("SessionID");

            Finish();
        }
    }
}
