/*
 * Caches the TurningCoef Animator parameter hash so the cyclist recorder and player address the
 * same parameter.
 */
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public class ReplayCyclistUtils
    {
        public static int TurningCoefId = Animator.StringToHash("TurningCoef");
    }
}
