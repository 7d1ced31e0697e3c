/*
 * Formats seconds as MM:SS after flooring. For example, 125.7 gives 02:05, and 3600 gives 60:00
 * because minutes are not capped.
 */
using UnityEngine;

namespace TellaDor.HUD
{
    public static class TimeUtils
    {
        public static string GetTimeAsMMSString(float seconds)
        {
            int wholeSeconds = Mathf.FloorToInt(seconds);
            return (wholeSeconds / 60).ToString("00") + ":" + (wholeSeconds % 60).ToString("00");
        }
    }
}
