/*
 * Provides helpers that read Unity's Transform.hasChanged flags and clear them, and one that
 * strips a component list down to transforms and replay players.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TellaDor.Services.Replay
{
    public static class ReplayUtils
    {
        public static bool HasMoved(Transform transform)
        {
            bool moved = transform.hasChanged;
            // Clearing the flag consumes it, so a second call before the transform moves again
            // returns false.
            transform.hasChanged = false;
            return moved;
        }

        public static List<Component> DestroyComponents(List<Component> components)
        {
            List<Component> kept = components.Where(component => component is Transform || component is IReplayPlayer).ToList();
            foreach (Component component in components.Except(kept))
            {
                Object.Destroy(component);
            }
            return kept;
        }

        public static bool AnyHasMoved(List<Transform> transforms)
        {
            bool moved = false;
            foreach (Transform transform in transforms)
            {
                // Uses |= rather than stopping early so that every flag in the list is cleared.
                moved |= transform.hasChanged;
                transform.hasChanged = false;
            }
            return moved;
        }
    }
}
