using System.Collections.Generic;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public static class ReplayUtils
    {
        /// <summary>Whether any of the transforms moved since the last call; every one's change flag is reset.</summary>
        public static bool AnyHasMoved(List<Transform> transforms)
        {
            bool moved = false;
            foreach (Transform transform in transforms)
            {
                moved |= transform.hasChanged;
                transform.hasChanged = false;
            }
            return moved;
        }
    }
}
