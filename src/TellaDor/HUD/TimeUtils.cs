using UnityEngine;

namespace TellaDor.HUD
{
    public static class TimeUtils
    {
        /// <summary>A time in seconds as minutes and whole seconds, "mm:ss".</summary>
        public static string GetTimeAsMMSString(float seconds)
        {
            int wholeSeconds = Mathf.FloorToInt(seconds);
            return (wholeSeconds / 60).ToString("00") + ":" + (wholeSeconds % 60).ToString("00");
        }
    }
}
